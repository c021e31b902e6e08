// The coverage tree the frontend shows: it asks for nodes by id and is told of changes.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Nodes are fetched on demand by id, and changes are announced through signals rather than by
  /// sending the whole tree.
  /// </summary>
  [RdModel]
  public class RdDotCoverCoverageTreeViewModel : RdReflectionBindableBase
  {
    /// <summary>
    /// Fired when the shape of the tree changes.
    /// </summary>
    public RdSignal<Unit> TreeStructureChangedSignal { get; }

    /// <summary>
    /// Fired when node values change but the shape of the tree does not.
    /// </summary>
    public RdSignal<Unit> TreeDataChangedSignal { get; }

    public RdSignal<RdDotCoverCoverageTreeSelectArgs> SelectSignal { get; }

    public RdProperty<List<int>> SelectedNodes { get; }

    public RdCall<Unit, RdDotCoverCoverageNode> GetRoot { get; }

    /// <summary>
    /// Takes a node's Id.
    /// </summary>
    public RdCall<int, bool> HasChildren { get; }

    /// <summary>
    /// Takes a node's Id and returns its child nodes.
    /// </summary>
    public RdCall<int, List<RdDotCoverCoverageNode>> GetChildren { get; }

    public RdSignal<int> Navigate { get; }

    /// <summary>
    /// Completes once the asynchronous updates are finished.
    /// </summary>
    public RdCall<Unit, Unit> WaitForAsyncUpdateFinished { get; }

    /// <summary>
    /// The three methods below fire their signals: the first two send Unit, and Select sends the
    /// given args.
    /// </summary>
    public void TreeStructureChanged() => TreeStructureChangedSignal.Fire(Unit.Instance);

    public void TreeDataChanged() => TreeDataChangedSignal.Fire(Unit.Instance);

    public void Select(RdDotCoverCoverageTreeSelectArgs args) => SelectSignal.Fire(args);
  }
}
