// The coverage indicator in the frontend's status bar.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverStatusBarIndicatorHost : RdReflectionBindableBase
  {
    /// <summary>
    /// Click and Engaged carry no data, so each firing tells listeners only that the event
    /// happened.
    /// </summary>
    public RdSignal<Unit> Click { get; }

    public RdSignal<Unit> Engaged { get; }

    public RdProperty<bool> Visible { get; }

    public RdProperty<RichTextBlockModel> IndicatorTooltip { get; }

    /// <summary>
    /// The indicator's state and tooltip are held as current values, unlike the two signals above.
    /// </summary>
    public RdProperty<RdDotCoverCoverageIndicatorStateType> IndicatorState { get; }
  }
}
