// The coverage summaries of the documents open in the frontend's editors.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverDocumentSummaryHost : RdReflectionBindableBase
  {
    public RdProperty<bool> IsEnabled { get; }

    public RdMap<TextControlId, RdDotCoverDocumentSummaryIndicator> Indicators { get; }

    public RdSignal<Unit> Engaged { get; }
  }
}
