/*
 * Marks this assembly as requiring the shared dotCommon, Rider feature, dotMemory and Rider
 * product environment zones, so its components load only when those zones are active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.dotMemory.Shell;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;

namespace JetBrains.DotMemory.Ide.Rider
{
    [ZoneMarker]
    public class ZoneMarker : IRequire<IDotCommonSharedZone>,
        IRequire<IRiderFeatureZone>,
        IRequire<IDotMemoryZone>,
        IRequire<IRiderProductEnvironmentZone>
    {
    }
}
