using System.IO;
using JetBrains.Util;

namespace Mono.Debugging.Win32.RazorPathResolution
{
  /// <summary>
  /// Resolves a Razor page's path as its symbols name it (relative to its project, e.g. /Pages/Index.cshtml) against
  /// the folder of the assembly it was compiled into and the folders above it: the first where the file exists.
  /// </summary>
  public class AssemblyRazorFilePathResolver : IRazorFilePathResolver
  {
    private readonly FileSystemPath myAssemblyDirectory;

    public AssemblyRazorFilePathResolver(FileSystemPath assemblyDirectory) => myAssemblyDirectory = assemblyDirectory;

    public string ResolveFileFullPath(string path)
    {
      if (Path.IsPathRooted(path) && File.Exists(path))
        return path;
      var relative = path.TrimStart('/', '\\');
      for (var directory = myAssemblyDirectory?.FullPath; !string.IsNullOrEmpty(directory); directory = Path.GetDirectoryName(directory))
      {
        var candidate = Path.Combine(directory, relative);
        if (File.Exists(candidate))
          return candidate;
      }
      return null;
    }
  }
}
