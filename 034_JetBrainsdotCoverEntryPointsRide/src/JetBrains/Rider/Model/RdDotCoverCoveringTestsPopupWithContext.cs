// A covering tests popup and where the frontend shows it.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model.Popups;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Pairs a popup with the window context it is shown in.
  /// </summary>
  [RdModel]
  public class RdDotCoverCoveringTestsPopupWithContext : RdReflectionBindableBase
  {
    /// <summary>
    /// Init must run first, so that Popup and WindowContext exist before they are assigned.
    /// </summary>
    private RdDotCoverCoveringTestsPopupWithContext() => DotCoverModels.Init(this);

    /// <summary>
    /// Sets both properties after chaining to the private constructor.
    /// </summary>
    public RdDotCoverCoveringTestsPopupWithContext(RdDotCoverCoveringTestsPopup popup, RdPopupWindowContextBase windowContext) : this()
    {
      Popup.Value = popup;
      WindowContext.Value = windowContext;
    }

    /// <summary>
    /// The popup shown in the window context held by WindowContext.
    /// </summary>
    public RdProperty<RdDotCoverCoveringTestsPopup> Popup { get; }

    public RdProperty<RdPopupWindowContextBase> WindowContext { get; }
  }
}
