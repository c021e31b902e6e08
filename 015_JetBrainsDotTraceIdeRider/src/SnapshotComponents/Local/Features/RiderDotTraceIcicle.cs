using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Common.Util;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  /// <summary>
  /// The snapshot's flame graph: one row per call depth, from the threads down, each node a cell sized by its time.
  /// </summary>
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDotTraceIcicle
  {
    public RiderDotTraceIcicle(IDataContainer<ICallTree> callTree)
    {
      var levels = new List<BeControl>();
      for (IReadOnlyList<ICallTreeNodeViewModel> level = callTree.Data.Roots; level.Count > 0; level = level.SelectMany(node => node.Children).ToList())
        levels.Add(BeControls.GetAutoGrid(GridOrientation.Horizontal, level.Select(node => (BeControl) $"{node.NamePair} ({node.Payload})".GetBeLabel()).ToArray()));
      Data = BeControls.GetAutoGrid(GridOrientation.Vertical, levels.ToArray());
    }

    public BeControl Data { get; }
  }
}
