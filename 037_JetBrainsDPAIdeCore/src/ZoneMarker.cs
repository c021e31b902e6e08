/*
 * Zone marker that enables this assembly's components only where the DPA, Rider model, PSI
 * features and project model zones are all present.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.DPA.Ide.Core
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>,
    IRequire<IRiderModelZone>,
    IRequire<PsiFeaturesImplZone>,
    IRequire<IProjectModelZone>
  {
  }
}
