/*
 * Places this namespace's components in the local-side zone, so they load only where that zone is
 * active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell.Remoting.Zones;

namespace JetBrains.DotTrace.Ide.Rider.ConverterComponents.Local
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<ILocalSideZone>
  {
  }
}
