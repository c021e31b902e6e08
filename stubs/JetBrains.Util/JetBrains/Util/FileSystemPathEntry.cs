// Stands in for the platform's entry of a folder listing.

namespace JetBrains.Util;

public sealed class FileSystemPathEntry
{
  private readonly FileSystemPath myPath;

  public FileSystemPathEntry(FileSystemPath path) => myPath = path;

  public FileSystemPath GetAbsolutePath() => myPath;

  public override string ToString() => myPath.ToString();
}
