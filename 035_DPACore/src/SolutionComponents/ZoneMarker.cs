/*
 * Makes components in this namespace require the DPA, project-model and PSI feature implementation
 * zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;

namespace DPA.Core.SolutionComponents
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>, IRequire<IProjectModelZone>, IRequire<PsiFeaturesImplZone>
  {
  }
}
