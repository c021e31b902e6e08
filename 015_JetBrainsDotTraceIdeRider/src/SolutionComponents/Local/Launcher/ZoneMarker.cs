/*
 * Marks this namespace as a zone that declares no required zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Launcher
{
  [ZoneMarker]
  public class ZoneMarker
  {
  }
}
