/*
 * Converts between protocol FilePath values and FileSystemPath or RelativePath. The boolean passed
 * to FilePath marks a relative path, which lets TryGetRelativePath tell the two apart.
 */
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public static class FilePathExtensions
  {
    /// <summary>
    /// The path is parsed and interned whether or not it is marked relative.
    /// </summary>
    public static FileSystemPath ToFileSystemPath(this FilePath path)
    {
      return FileSystemPath.Parse(path.Path, FileSystemPathInternStrategy.INTERN);
    }

    /// <summary>
    /// Returns null for relative paths. Only absolute protocol paths are made relative to
    /// relativeTo.
    /// </summary>
    public static RelativePath TryGetRelativePath(this FilePath path, FileSystemPath relativeTo)
    {
      // Example: the absolute path "/proj/Forms/Main.cs" made relative to "/proj" gives
      // "Forms/Main.cs".
      return !path.IsRelative ? FileSystemPath.Parse(path.Path, FileSystemPathInternStrategy.INTERN).MakeRelativeTo(relativeTo) : null;
    }

    public static FilePath ToFilePath(this FileSystemPath path)
    {
      // False marks the path as absolute.
      return new FilePath(path.FullPath, false);
    }

    public static FilePath ToFilePath(this RelativePath path)
    {
      // True marks the path as relative.
      return new FilePath(path.FullPath, true);
    }
  }
}
