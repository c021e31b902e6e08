/*
 * Marks this namespace's code as a zone and declares, through its IRequire interfaces, the zones
 * it depends on: Rider model, snapshot features, dotTrace, local side, Rider feature, subsystems
 * management, timeline framework, project model and Rider product environment.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.SubsystemsManagement;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.DotTrace.Common.DalInterface.Zones;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents
{
  /// <summary>
  /// The class has no members; its only content is the ZoneMarker attribute and the list of
  /// required zones.
  /// </summary>
  [ZoneMarker]
  public class ZoneMarker : IRequire<IRiderModelZone>, 
                            IRequire<ISnapshotFeaturesZone>, 
                            IRequire<DotTrace.DataStructures.Zones.IDotTraceZone>, 
                            IRequire<ILocalSideZone>, 
                            IRequire<IRiderFeatureZone>, 
                            IRequire<ISubsystemsManagementZone>, 
                            IRequire<ITimelineFrameworkZone>, 
                            IRequire<IProjectModelZone>, 
                            IRequire<IRiderProductEnvironmentZone>
  {
  }
}
