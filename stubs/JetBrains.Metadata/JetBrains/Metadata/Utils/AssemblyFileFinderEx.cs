// Stand-in for the host metadata reader's lookup of an assembly's file in a folder.
using JetBrains.Util;

namespace JetBrains.Metadata.Utils
{
  public static class AssemblyFileFinderEx
  {
    /// <summary>The folder's file of the assembly (its simple name with .dll, else .exe); null when there is none.</summary>
    public static FileSystemPath? FindAssemblyFile(this FileSystemPath directory, AssemblyNameInfo assemblyName)
    {
      foreach (var extension in new[] { ".dll", ".exe" })
      {
        var file = directory / (assemblyName.Name + extension);
        if (file.ExistsFile) return file;
      }
      return null;
    }
  }
}
