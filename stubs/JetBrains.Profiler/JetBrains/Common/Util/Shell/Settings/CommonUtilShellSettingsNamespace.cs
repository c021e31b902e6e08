// Stands in for the profiler libraries' shell settings namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Common.Util.Shell.Settings
{
  public static class CommonUtilShellSettingsNamespace
  {
  }
}
