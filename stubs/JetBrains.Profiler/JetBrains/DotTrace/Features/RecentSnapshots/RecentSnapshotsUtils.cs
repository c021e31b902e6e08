// Stands in for the profiler libraries' snapshot opener's data constant.
using JetBrains.Application.DataContext;

namespace JetBrains.DotTrace.Features.RecentSnapshots;

public static class RecentSnapshotsUtils
{
  public static readonly DataConstant<IRecentSnapshotsUtils> ProfilingArtifactUtilsData = new("ProfilingArtifactUtils");
}
