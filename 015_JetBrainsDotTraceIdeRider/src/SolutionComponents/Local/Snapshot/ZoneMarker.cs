/*
 * Declares the zones this namespace requires: viewer opener, subsystems management and timeline
 * framework.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.SubsystemsManagement;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IViewerOpenerZone>, IRequire<ISubsystemsManagementZone>, IRequire<ITimelineFrameworkZone>
  {
  }
}
