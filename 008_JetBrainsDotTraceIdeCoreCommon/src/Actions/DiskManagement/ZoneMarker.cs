/*
 * Makes this namespace's actions available only where both the live recent-snapshot management
 * zone and the profiler zone are active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Profiler.Zones;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.DiskManagement
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<ILiveRecentSnapshotManagementZone>, IRequire<IProfilerZone>
  {
  }
}
