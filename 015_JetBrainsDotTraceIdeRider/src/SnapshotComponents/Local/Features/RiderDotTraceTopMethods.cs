/*
 * Builds the top methods tab of an opened snapshot. It reuses the call tree's depth-first walk,
 * works out each node's own time, sums those times per function name and lists the functions from
 * the longest own time down. Each function becomes a name cell and a time cell.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Common.Util;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  /// <summary>
  /// The snapshot's top methods tab: the functions by their own time (a node's time less its calls' time), summed over
  /// every place they are called from, the longest first.
  /// </summary>
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDotTraceTopMethods
  {
    public RiderDotTraceTopMethods(Lifetime lifetime, IDataContainer<ICallTree> callTree)
    {
      var rows = new ListEvents<TopMethod>(lifetime, "TopMethodsRows");
      // Depth-0 rows are dropped, so the roots are left out. Own time is a node's payload less its
      // children's payloads: a node of 10 with children of 3 and 4 gives 3. A function reached
      // from two places with own times 3 and 5 is listed once, with 8.
      var ownTimes = RiderDotTraceCallTree.DepthFirst(callTree.Data.Roots, 0).Where(row => row.Depth > 0).Select(row => row.Node)
        .GroupBy(node => node.NamePair, node => node.Payload.Value - node.Children.Sum(child => child.Payload.Value))
        .Select(function => new TopMethod(function.Key, function.Sum()))
        .OrderByDescending(function => function.OwnTime);
      foreach (var function in ownTimes) rows.Add(function);
      Data = rows.GetBeList(lifetime, (_, function, _) =>
          new List<BeControl> { function.Name.GetBeLabel(), new TimePayload(function.OwnTime).ToString().GetBeLabel() },
        new TreeConfiguration(BeTreeSelection.Single, ChildOffsetSize.None), "DotTraceTopMethods");
    }

    public BeControl Data { get; }

    private sealed record TopMethod(string Name, double OwnTime);
  }
}
