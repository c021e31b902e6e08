/*
 * Marks this namespace's components as requiring the DPA, project model, PSI features, RD
 * framework, Rider model and text control zones. The components load only when all of these zones
 * are active.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
using JetBrains.Platform.RdFramework;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>,
                            IRequire<IProjectModelZone>,
                            IRequire<PsiFeaturesImplZone>,
                            IRequire<IRdFrameworkZone>,
                            IRequire<IRiderModelZone>,
                            IRequire<ITextControlsZone>
  {
  }
}
