// Stand-in for the platform's file system path extensions that accept a null path.
using System.Reflection;

namespace JetBrains.Util
{
  public static class FileSystemPathEx
  {
    public static FileSystemPath ToFileSystemPath(this string path) => FileSystemPath.TryParse(path);

    public static bool IsNullOrEmpty(this FileSystemPath? path) => path == null || path.IsEmpty;

    public static void AssertIsAbsolute(this FileSystemPath path)
    {
      if (!path.IsAbsolute) throw new System.InvalidOperationException($"The path '{path.FullPath}' is not absolute");
    }

    public static void AssertIsOSCompatible(this FileSystemPath path)
    {
      if (!path.IsValidOnCurrentOS) throw new System.InvalidOperationException($"The path '{path.FullPath}' is not valid on this system");
    }

    /// <summary>Paths like "\\dir" that start at the root of the current drive.</summary>
    public static bool IsRelativeToDriveRoot(this FileSystemPath path) =>
#if NETFRAMEWORK
      !path.IsEmpty && (path.FullPath[0] == '\\' || path.FullPath[0] == '/') && !path.FullPath.StartsWith("\\\\") && !(System.IO.Path.DirectorySeparatorChar == '/' && path.FullPath[0] == '/');
#else
      !path.IsEmpty && (path.FullPath[0] == '\\' || path.FullPath[0] == '/') && !path.FullPath.StartsWith("\\\\") && !System.IO.Path.IsPathFullyQualified(path.FullPath);
#endif

    /// <summary>The file an assembly was loaded from.</summary>
    public static FileSystemPath GetPath(this Assembly assembly) => FileSystemPath.Parse(assembly.Location);

    /// <summary>Empty for an assembly loaded from bytes.</summary>
    public static FileSystemPath TryGetPath(this Assembly assembly) => FileSystemPath.TryParse(assembly.Location);

    public static bool IsValidAndExistFile(this FileSystemPath? path) => path != null && path.IsValidOnCurrentOS && path.ExistsFile;

    public static bool IsValidAndExistDirectory(this FileSystemPath? path) => path != null && path.IsValidOnCurrentOS && path.ExistsDirectory;
  }
}
