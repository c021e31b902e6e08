/*
 * Requires both the timeline snapshot zone and the local-side zone for the components under this
 * namespace.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.DotTrace.DalInterface.Zones;

namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents.Timeline;

[ZoneMarker]
public class ZoneMarker : IRequire<ITimelineSnapshotZone>, IRequire<ILocalSideZone>
{
  
}
