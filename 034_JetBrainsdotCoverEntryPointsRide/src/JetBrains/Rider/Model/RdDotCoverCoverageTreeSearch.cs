// The frontend's search in a snapshot's tree.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The frontend's search in the coverage tree, carried over the Rd protocol.
  /// </summary>
  [RdModel]
  public class RdDotCoverCoverageTreeSearch : RdReflectionBindableBase
  {
    /// <summary>
    /// Each fire carries the query text.
    /// </summary>
    public RdSignal<string> SearchQuery { get; }

    public RdProperty<bool> InProgress { get; }

    public RdSignal<Unit> SearchIsFinishedSignal { get; }

    /// <summary>
    /// Fires the finish signal; it carries only Unit, so no data goes with it.
    /// </summary>
    public void SearchIsFinished() => SearchIsFinishedSignal.Fire(Unit.Instance);
  }
}
