// Stands in for the profiler libraries' naming of a profiled application and of a snapshot's kind.
using System;
using System.Linq;
using JetBrains.Profiler.Configuration;
using JetBrains.UI.Icons;

namespace JetBrains.Common.SnapshotManagement;

public static class RecentSnapshotExt
{
  // A runtime host ("dotnet app.dll") is named after the assembly it runs; any other process after its file.
  public static string PresentableAppName(string processName, string commandLine, ProfileConfiguration configuration)
  {
    var hosted = (commandLine ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim('"'))
      .FirstOrDefault(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase));
    return hosted != null && processName.StartsWith("dotnet", StringComparison.OrdinalIgnoreCase) ? System.IO.Path.GetFileName(hosted) : processName;
  }

  public static string GetProfilingTypeString(this ILiveRecentSnapshot snapshot) => snapshot.ProfilingType;

  // One icon per profiling type; the frontend draws it.
  public static IconId GetSmallAppTypeIcon(this ILiveRecentSnapshot snapshot) => new("Snapshot" + snapshot.ProfilingType);
}
