/*
 * Makes this namespace's components depend on the timeline snapshot zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DotTrace.DalInterface.Zones;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features.Timeline
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<ITimelineSnapshotZone>
  {
  }
}
