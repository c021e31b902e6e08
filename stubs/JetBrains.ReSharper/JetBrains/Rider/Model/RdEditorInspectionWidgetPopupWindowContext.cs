// Stands in for the IDE's popup place at an editor's inspection widget.
using JetBrains.Rider.Model.Popups;

namespace JetBrains.Rider.Model;

public class RdEditorInspectionWidgetPopupWindowContext : RdPopupWindowContextBase
{
  public RdEditorInspectionWidgetPopupWindowContext(TextControlId textControlId) => TextControlId = textControlId;

  public TextControlId TextControlId { get; }
}
