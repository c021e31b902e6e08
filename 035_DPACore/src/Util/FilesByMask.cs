using JetBrains.Util;

namespace DPA.Core.Util
{
  /// <summary>
  /// Log files to collect: those in a folder whose names match a mask, e.g. "JetBrains.DPA.Collector*42.log".
  /// </summary>
  public sealed class FilesByMask
  {
    public readonly FileSystemPath Directory;
    public readonly string Mask;

    public FilesByMask(FileSystemPath directory, string mask)
    {
      Directory = directory;
      Mask = mask;
    }
  }
}
