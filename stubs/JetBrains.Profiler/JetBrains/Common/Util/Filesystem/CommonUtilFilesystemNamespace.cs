// Stands in for the profiler libraries' file-system helpers namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Common.Util.Filesystem
{
  public static class CommonUtilFilesystemNamespace
  {
  }
}
