/*
 * Zone marker that makes this namespace's components require IDotCoverUnitTestingZone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.dotCover.EntryPoints.Legacy;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDotCoverUnitTestingZone> { }
}
