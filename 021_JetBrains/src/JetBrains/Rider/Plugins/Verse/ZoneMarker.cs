/*
 * Zone marker that makes this assembly's components require the Rider feature zone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Rider.Backend.Env;

namespace JetBrains.Rider.Plugins.Verse
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IRiderFeatureZone>;
}
