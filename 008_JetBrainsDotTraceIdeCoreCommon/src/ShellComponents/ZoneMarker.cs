/*
 * Marks this namespace's components as requiring the project model, dotTrace and viewer-opener
 * zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IProjectModelZone>, IRequire<IDotTraceZone>, IRequire<IViewerOpenerZone>
  {
  }
}
