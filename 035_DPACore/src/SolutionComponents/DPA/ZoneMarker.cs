/*
 * Makes this namespace's components require the DPA and project-model zones.
 */
#nullable enable
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents.DPA
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>, IRequire<IProjectModelZone>
  {
  }
}
