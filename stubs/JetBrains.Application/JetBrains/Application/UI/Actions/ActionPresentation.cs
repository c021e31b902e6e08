// Stands in for the platform's action presentation: the text an action shows.
namespace JetBrains.Application.UI.Actions
{
  public class ActionPresentation
  {
    public string Text { get; set; }

    public bool Visible { get; set; } = true;

    public JetBrains.UI.Icons.IconId? Image { get; set; }
  }
}
