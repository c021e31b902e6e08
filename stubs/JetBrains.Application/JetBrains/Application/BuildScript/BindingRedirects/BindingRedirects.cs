// Stands in for the host build script's binding-redirect generator; .NET here loads by version without redirects, so there are none.
namespace JetBrains.Application.BuildScript.BindingRedirects;

public static class BindingRedirects
{
  public static string GenerateLauncherAppDomainBindingRedirects() => "";
}
