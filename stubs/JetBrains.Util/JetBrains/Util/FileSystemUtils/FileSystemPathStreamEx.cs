// Stands in for the platform's file system helpers: opens the file a path names.
using System.IO;

namespace JetBrains.Util.FileSystemUtils
{
  public static class FileSystemPathStreamEx
  {
    public static FileStream OpenStream(this FileSystemPath path, FileMode mode, FileAccess access, FileShare share) =>
      new FileStream(path.FullPath, mode, access, share);
  }
}
