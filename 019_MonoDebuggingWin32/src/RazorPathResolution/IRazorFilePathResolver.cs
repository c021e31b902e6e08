namespace Mono.Debugging.Win32.RazorPathResolution
{
  /// <summary>Turns the path a Razor page's symbols name into the page's full path on disk; null when it cannot.</summary>
  public interface IRazorFilePathResolver
  {
    string ResolveFileFullPath(string path);
  }
}
