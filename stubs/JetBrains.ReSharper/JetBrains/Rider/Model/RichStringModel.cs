// Stands in for the IDE's protocol model of one piece of formatted text.
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model;

public sealed class RichStringModel
{
  public RichStringModel(string text) => Text = text;

  public RichStringModel(string text, ThemeColorId? color = null, FontStyle fontStyle = FontStyle.Regular) : this(text)
  {
    Color = color;
    FontStyle = fontStyle;
  }

  public string Text { get; }

  public ThemeColorId? Color { get; }

  public FontStyle FontStyle { get; }
}
