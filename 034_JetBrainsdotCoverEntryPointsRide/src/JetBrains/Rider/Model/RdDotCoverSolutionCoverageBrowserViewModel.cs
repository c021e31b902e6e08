// The frontend's browser of the solution's unit test coverage.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverSolutionCoverageBrowserViewModel : RdReflectionBindableBase
  {
    public RdProperty<string> WorkspaceId { get; }

    public RdProperty<bool> IsBusy { get; }

    public RdSignal<Unit> ActivationRequestedSignal { get; }

    public RdProperty<bool> IsDataSliceTypeAvailable { get; }

    /// <summary>
    /// The whole list is one property value, so listeners see a change only when a new list is set.
    /// </summary>
    public RdProperty<List<RdDotCoverDataSliceType>> AllDataSliceTypes { get; }

    public RdProperty<RdDotCoverDataSliceType> SelectedDataSliceType { get; }

    /// <summary>
    /// This signal carries a request for a slice type, while SelectedDataSliceType holds the one
    /// currently in use.
    /// </summary>
    public RdSignal<RdDotCoverDataSliceType> ChangeDataSliceType { get; }

    /// <summary>
    /// The signal is fired with Unit.Instance because it has no data; listeners learn only that
    /// activation was asked for.
    /// </summary>
    public void ActivationRequested() => ActivationRequestedSignal.Fire(Unit.Instance);
  }
}
