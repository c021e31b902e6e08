/*
 * Ties the components of the Actions namespace to four zones: project model, local side, dotTrace
 * and viewer opener. All four must be present.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.ReSharper.Psi;
using JetBrains.ProjectModel;
using JetBrains.Application;
using JetBrains.DotTrace.DataStructures.Zones;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IProjectModelZone>,
                            IRequire<ILocalSideZone>,
                            IRequire<IDotTraceZone>,
                            IRequire<IViewerOpenerZone>
  {
  }
}
