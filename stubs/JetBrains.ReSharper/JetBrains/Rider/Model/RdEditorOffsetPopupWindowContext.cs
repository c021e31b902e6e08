// Stands in for the IDE's popup place at an editor offset.
using JetBrains.Rider.Model.Popups;

namespace JetBrains.Rider.Model;

public class RdEditorOffsetPopupWindowContext : RdPopupWindowContextBase
{
  public RdEditorOffsetPopupWindowContext(int offset) => Offset = offset;

  public int Offset { get; }
}
