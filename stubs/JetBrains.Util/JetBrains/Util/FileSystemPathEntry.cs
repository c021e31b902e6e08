// Stands in for the platform's entry of a folder listing.

namespace JetBrains.Util;

public sealed class FileSystemPathEntry
{
  private readonly FileSystemPath myPath;

  public FileSystemPathEntry(FileSystemPath path) => myPath = path;

  public FileSystemPathEntry(FileSystemPath path, RelativePath relativePath) : this(path) => RelativePath = relativePath;

  /// <summary>The path relative to the folder that was listed.</summary>
  public RelativePath? RelativePath { get; }

  public bool IsFile => System.IO.File.Exists(myPath.FullPath);

  public FileSystemPath GetAbsolutePath() => myPath;

  public override string ToString() => myPath.ToString();
}
