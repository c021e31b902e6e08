/*
 * Requires the Rider feature, DPA, common IDE and Rider product environment zones, so components
 * here load only when all four are active.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Ide.Core.SolutionComponents;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
    [ZoneMarker]
    public class ZoneMarker : IRequire<IRiderFeatureZone>, IRequire<IDpaZone>, IRequire<IDotCommonIdeZone>, IRequire<IRiderProductEnvironmentZone>
    {
    }
}
