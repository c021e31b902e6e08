// Stands in for the platform's file system helpers: the process's current folder.
namespace JetBrains.Util
{
  public static class FileSystemUtil
  {
    public static FileSystemPath GetCurrentDirectory() => FileSystemPath.Parse(System.Environment.CurrentDirectory);
  }
}
