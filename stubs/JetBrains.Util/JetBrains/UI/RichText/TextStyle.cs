// Stands in for the platform's style of formatted text.
namespace JetBrains.UI.RichText;

public sealed class TextStyle
{
  public TextStyle(JetFontStyles fontStyle) => FontStyle = fontStyle;

  public static TextStyle Default => new(JetFontStyles.Regular);

  public JetFontStyles FontStyle { get; set; }
}
