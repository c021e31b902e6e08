// The frontend's clicks on coverage line markers of an editor: show the tests covering the marker's line.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdExt]
  public class RdDotCoverLineMarkerActionHandlerModel : RdReflectionBindableBase
  {
    public RdSignal<RdDotCoverShowCoveringTestsPopupArgs> ShowCoveringTestsPopup { get; }
  }
}
