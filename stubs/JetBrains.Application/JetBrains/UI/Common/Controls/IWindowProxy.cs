// Stands in for the host platform's proxy of a window of some UI toolkit.
namespace JetBrains.UI.Common.Controls;

public interface IWindowProxy
{
}
