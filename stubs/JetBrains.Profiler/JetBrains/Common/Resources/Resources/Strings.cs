// Stands in for the profiler libraries' texts of the snapshot actions.
namespace JetBrains.Common.Resources.Resources;

public static class Strings
{
  public static string Common_RemoveFromDiskActionText => "Delete from Disk";
  public static string DotTrace_OpenInPerformanceActionText => "Open in Performance Viewer";
}
