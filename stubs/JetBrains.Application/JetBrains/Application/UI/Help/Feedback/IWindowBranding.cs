// Stands in for the host platform's window branding (product title and icon).
namespace JetBrains.Application.UI.Help.Feedback;

public interface IWindowBranding
{
}
