/*
 * Marks this namespace's components to load only when all five required zones are active: Rider
 * feature, project model, DPA, the shared IDE zone and the Rider product environment.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Rider.DpaSolutionScope;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using DpaZone = DPA.Core.IDpaZone;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Options
{
    [ZoneMarker]
    public class ZoneMarker : IRequire<IRiderFeatureZone>, IRequire<IProjectModelZone>, IRequire<DpaZone>,
        IRequire<IDotCommonIdeZone>,
        IRequire<IRiderProductEnvironmentZone>
    {
    }
}
