// Stands in for the host platform's presentation of an action in menus.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public class ActionPresentation
{
  public bool Visible { get; set; } = true;

  public string? Text { get; set; }

  public JetBrains.UI.Icons.IconId? Image { get; set; }
}
