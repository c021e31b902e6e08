// Stands in for the host platform's access to the system clipboard: it keeps the text last copied.
namespace JetBrains.Application.UI.Components;

public class Clipboard
{
  public string? Text { get; private set; }

  public void SetText(string text) => Text = text;
}
