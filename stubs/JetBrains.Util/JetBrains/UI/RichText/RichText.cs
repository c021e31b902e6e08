// Stands in for the platform's formatted text.

namespace JetBrains.UI.RichText;

public sealed class RichText
{
  public RichText(string text) => Text = text;

  public RichText(string text, TextStyle style) : this(text) => Style = style;

  public TextStyle? Style { get; }

  public string Text { get; }

  public static implicit operator RichText(string text) => new RichText(text);

  public override string ToString() => Text;
}
