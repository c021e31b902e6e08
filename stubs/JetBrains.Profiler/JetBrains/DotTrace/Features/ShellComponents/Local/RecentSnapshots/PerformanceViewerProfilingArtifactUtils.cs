// Stands in for the profiler libraries' opener of a snapshot in the Windows performance viewer (a program of its own): a plain stand-in.
using JetBrains.Application.DataContext;
using JetBrains.Common.SnapshotManagement;

namespace JetBrains.DotTrace.Features.ShellComponents.Local.RecentSnapshots;

public class PerformanceViewerProfilingArtifactUtils
{
  public static readonly DataConstant<PerformanceViewerProfilingArtifactUtils> ProfilingArtifactUtilsData = new("PerformanceViewerProfilingArtifactUtils");

  public virtual void Open(IRecentSnapshot snapshot)
  {
  }
}
