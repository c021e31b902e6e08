/*
 * Declares the zones the host provider needs. Compared with the actions, it additionally requires
 * the viewer opener zone.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestHostProvider
{
  using JetBrains.Application.BuildScript.Application.Zones;
  using JetBrains.Common.UnitTesting.HostController;
  using JetBrains.DotTrace.DataStructures.Zones;
  using JetBrains.Common.Util.Shell;
  using JetBrains.Common.Util.Shell.Remoting.Zones;

    [ZoneMarker]
    public class ZoneMarker : IRequire<IDotCommonUnitTestingZone>, IRequire<ILocalSideZone>,
                              IRequire<IDotTraceZone>, IRequire<IViewerOpenerZone>
    {
    }
}
