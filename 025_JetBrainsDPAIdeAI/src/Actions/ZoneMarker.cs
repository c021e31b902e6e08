/*
 * Declares the zones this assembly's components require, so they load only when the DPA, project
 * model, PSI features, Rider model and AI zones are all active.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.AI.Actions
{
  [ZoneMarker]
  public class ZoneMarker :
    IRequire<IDpaZone>,
    IRequire<IProjectModelZone>,
    IRequire<PsiFeaturesImplZone>,
    IRequire<IRiderModelZone>,
    IRequire<IArtificialIntelligenceZone>
  {
  }
}
