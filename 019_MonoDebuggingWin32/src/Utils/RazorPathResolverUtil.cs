using Debugger.Common.PathResolution;

namespace Mono.Debugging.Win32.Utils
{
  public static class RazorPathResolverUtil
  {
    /// <summary>True for Razor pages and components (.cshtml, .razor), whatever the case.</summary>
    public static bool IsRazorFile(string path) =>
      path != null && (path.EndsWith(".cshtml", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".razor", StringComparison.OrdinalIgnoreCase));

    public static bool IsRazorFile(ISymbolUrl url) => IsRazorFile(url?.OriginUrl);
  }
}
