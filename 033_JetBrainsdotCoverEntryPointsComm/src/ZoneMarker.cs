/*
 * Makes this assembly's components require the common entry points zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.dotCover.EntryPoints.Common
{
  [ZoneMarker]
  public class ZoneMarker
    : IRequire<IDotCoverEntryPointsCommonZone>
  {
  }
}
