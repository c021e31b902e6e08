using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.SubsystemsManagement;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents
{
  /// <summary>
  /// The class is never instantiated; only the attribute and its IRequire interfaces matter.
  /// </summary>
  [ZoneMarker]
  // ReSharper disable once ClassNeverInstantiated.Global
  public class ZoneMarker : 
    IRequire<IRiderModelZone>, 
    IRequire<IProjectModelZone>,
    IRequire<IViewerOpenerZone>,
    IRequire<IDotTraceZone>,
    IRequire<IRiderFeatureZone>,
    IRequire<ISubsystemsManagementZone>,
    IRequire<ITimelineFrameworkZone>,
    IRequire<ILocalSideZone>, 
    IRequire<IRiderProductEnvironmentZone>
  {
  }
}
