// Stands in for the host platform's window branding (product title and icon).
namespace JetBrains.Application.BuildScript.Application;

public interface IWindowBranding
{
}
