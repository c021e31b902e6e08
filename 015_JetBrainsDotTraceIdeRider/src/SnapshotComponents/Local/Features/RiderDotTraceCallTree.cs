/*
 * Builds the call tree tab of an opened snapshot. The tree is flattened depth first into rows that
 * keep each node's depth, and each row becomes an indented name cell and a time cell in a
 * single-selection tree grid. A data-rule provider is registered under the grid's control id, and
 * it shares the id map with the name cells, so an id the frontend sends back for a selection
 * resolves to its node.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Common.Util;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Rider.CallTree;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  /// <summary>
  /// The snapshot's call tree tab: one row per node, depth first, each node's first cell carrying the id the frontend
  /// sends back for the selected node's data rules.
  /// </summary>
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDotTraceCallTree
  {
    public const string CallTreeControlId = "DotTraceCallTree";

    public RiderDotTraceCallTree(Lifetime lifetime, IDataContainer<ICallTree> callTree, SnapshotDataRulesProvider dataRules)
    {
      var idMap = new IdMap<ICallTreeNodeViewModel>();
      var rows = new ListEvents<Row>(lifetime, "CallTreeRows");
      // The row list is filled once, from the tree as it stands when this component is built.
      foreach (var row in DepthFirst(callTree.Data.Roots, 0)) rows.Add(row);
      var grid = rows.GetBeList(lifetime, (_, row, _) =>
        {
          // Two spaces per level show the nesting: a node at depth 3 gets six leading spaces.
          var name = (new string(' ', 2 * row.Depth) + row.Node.NamePair).GetBeLabel();
          // The generated id goes on the name cell, and the data-rule provider holds the same
          // idMap to turn that id back into the node.
          name.ControlId.Value = idMap.AddAndGenerateId(row.Node);
          return new List<BeControl> { name, row.Node.Payload.ToString().GetBeLabel() };
        },
        new TreeConfiguration(BeTreeSelection.Single, ChildOffsetSize.Offset), CallTreeControlId);
      // Registered under the control id also given to the grid, and only for as long as the
      // lifetime lasts.
      dataRules.RegisterDataRuleProvider(lifetime, CallTreeControlId, new CurrentCallTreeDataRuleProvider(callTree.Data, idMap).GetDataRules);
      Data = grid;
    }

    public BeControl Data { get; }

    internal sealed record Row(ICallTreeNodeViewModel Node, int Depth);

    /// <summary>
    /// Yields each node before its children, and the children one level deeper. Roots are at depth
    /// 0, so a root's direct child is at depth 1. The recursion goes as deep as the tree does.
    /// </summary>
    internal static IEnumerable<Row> DepthFirst(IEnumerable<ICallTreeNodeViewModel> nodes, int depth) =>
      nodes.SelectMany(node => new[] { new Row(node, depth) }.Concat(DepthFirst(node.Children, depth + 1)));
  }
}
