// Stands in for the host platform's presentation of a checkable action.
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public class CheckedActionPresentation
{
  public bool Visible { get; set; }

  public bool Checked { get; set; }

  public string? Text { get; set; }

  public IconId? Image { get; set; }
}
