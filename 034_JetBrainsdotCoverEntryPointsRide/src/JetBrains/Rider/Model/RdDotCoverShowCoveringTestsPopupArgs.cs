// A click on a coverage line marker: the marker's highlighter and where the popup shows.
using JetBrains.Rider.Model.Popups;

namespace JetBrains.Rider.Model
{
  public sealed record RdDotCoverShowCoveringTestsPopupArgs(long HighlighterId, RdPopupWindowContextBase PopupWindowContext);
}
