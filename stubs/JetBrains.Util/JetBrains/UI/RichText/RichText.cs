// Stands in for the platform's formatted text.

namespace JetBrains.UI.RichText;

public sealed class RichText
{
  public RichText() : this("")
  {
  }

  public RichText(string text) => Text = text;

  public RichText(string text, TextStyle style) : this(text) => Style = style;

  public TextStyle? Style { get; }

  public string Text { get; private set; }

  public bool IsEmpty => Text.Length == 0;

  // Appends the text; here the styles of its parts are not kept.
  public RichText Append(string text, TextStyle style = null)
  {
    Text += text;
    return this;
  }

  public static implicit operator RichText(string text) => new RichText(text);

  public override string ToString() => Text;
}
