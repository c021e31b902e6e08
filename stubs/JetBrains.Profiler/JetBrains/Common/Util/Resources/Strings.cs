// Stands in for the profiler libraries' common user interface texts.
namespace JetBrains.Common.Util.Resources;

public static class Strings
{
  public static string SizeUnits_Labels_GB => "GB";
  public static string OpenSnapshotUtil_UnsupportedFormat => "The snapshot {0} has a format this version can't open.";
}
