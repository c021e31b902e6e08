using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.Common.DalInterface.Zones;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  /// <summary>
  /// Features in this namespace load only when both the snapshot features zone and the viewer
  /// opener zone are active.
  /// </summary>
  [ZoneMarker]
  public class ZoneMarker : IRequire<ISnapshotFeaturesZone>,
                            IRequire<IViewerOpenerZone> // Because task hierarchical navigation is used for context menu invocation
  {
  }
}
