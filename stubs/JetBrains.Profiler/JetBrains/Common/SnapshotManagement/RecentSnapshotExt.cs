// Stands in for the profiler libraries' naming of a profiled application.
using System;
using System.Linq;
using JetBrains.Profiler.Configuration;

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
}
