/*
 * Makes this namespace's components require the dotCover unit testing zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.dotCover.EntryPoints.Legacy;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDotCoverUnitTestingZone>
  {
  }
}
