/*
 * Declares the zones that must be active before the components in this namespace load.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Ide.Core.SolutionComponents;
using DPA.Core;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Settings
{
  /// <summary>
  /// Requires the Rider feature, project model, DPA, common IDE and Rider product environment
  /// zones.
  /// </summary>
  [ZoneMarker]
  // ReSharper disable once UnusedMember.Global
  public class ZoneMarker : IRequire<IRiderFeatureZone>, IRequire<IProjectModelZone>, IRequire<IDpaZone>, IRequire<IDotCommonIdeZone>, IRequire<IRiderProductEnvironmentZone>
  {
  }
}
