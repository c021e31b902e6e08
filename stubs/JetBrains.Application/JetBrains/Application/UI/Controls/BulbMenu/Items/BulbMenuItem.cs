// Stands in for the host platform's item of a bulb menu.

namespace JetBrains.Application.UI.Controls.BulbMenu.Items;

public class BulbMenuItem
{
  public BulbMenuItem()
  {
  }

  public BulbMenuItem(string text, System.Action execute)
  {
    Text = text;
    Execute = execute;
  }

  public string? Text { get; }

  public System.Action? Execute { get; }
}
