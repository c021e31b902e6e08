/*
 * Zone marker declaring that this namespace's components need IDotMemoryRiderZone,
 * IProjectModelZone and ITextControlsZone.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.TextControl;

namespace JetBrains.Profilers.Components
{
  [ZoneMarker]
  public class ZoneMarker :
    IRequire<IDotMemoryRiderZone>,
    IRequire<IProjectModelZone>,
    IRequire<ITextControlsZone>
  {
  }
}
