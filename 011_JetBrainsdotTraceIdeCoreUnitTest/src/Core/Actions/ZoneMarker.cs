/*
 * Declares the zones this action code needs: common unit testing, the local side and dotTrace.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.Actions
{
  using JetBrains.Application.BuildScript.Application.Zones;
  using JetBrains.Common.UnitTesting.HostController;
  using JetBrains.DotTrace.DataStructures.Zones;
  using JetBrains.Common.Util.Shell.Remoting.Zones;

    [ZoneMarker]
    public class ZoneMarker : IRequire<IDotCommonUnitTestingZone>, IRequire<ILocalSideZone>, IRequire<IDotTraceZone>
    {
    }
}
