// Stands in for the IDE's window titles and branding.

namespace JetBrains.IDE.UI;

public interface IWindowBranding
{
}
