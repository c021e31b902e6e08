// Stand-in for the platform's file system path extensions that accept a null path.
namespace JetBrains.Util
{
  public static class FileSystemPathEx
  {
    public static bool IsNullOrEmpty(this FileSystemPath? path) => path == null || path.IsEmpty;

    public static bool IsValidAndExistFile(this FileSystemPath? path) => path != null && path.IsValidOnCurrentOS && path.ExistsFile;

    public static bool IsValidAndExistDirectory(this FileSystemPath? path) => path != null && path.IsValidOnCurrentOS && path.ExistsDirectory;
  }
}
