/*
 * Components in this backend namespace load only when the dotCover Rider plugin zone is active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend;

[ZoneMarker]
public class ZoneMarker : IRequire<IDotCoverRiderPluginZone>
{
}
