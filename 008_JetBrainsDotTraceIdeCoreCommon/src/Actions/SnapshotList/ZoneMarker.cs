/*
 * Makes the snapshot list actions depend on both the live recent snapshot management zone and the
 * profiler zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Profiler.Zones;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<ILiveRecentSnapshotManagementZone>, IRequire<IProfilerZone>
  {
  }
}
