/*
 * Zone marker for this namespace: its components load only when the DPA, Rider model, project
 * model, text control and PSI features zones are active.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.IDE.UI.Options;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.TextControl;

namespace JetBrains.DPA.Ide.Core.Options
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDpaZone>,
    IRequire<IRiderModelZone>,
    IRequire<IProjectModelZone>,
    IRequire<ITextControlsZone>,
    IRequire<PsiFeaturesImplZone>
  {
  }
}
