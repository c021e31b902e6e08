// Stands in for the platform's formatted text.

namespace JetBrains.UI.RichText;

public sealed class RichText
{
  public RichText(string text) => Text = text;

  public string Text { get; }

  public override string ToString() => Text;
}
