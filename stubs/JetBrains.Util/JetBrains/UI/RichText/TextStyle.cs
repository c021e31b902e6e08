// Stands in for the platform's style of formatted text.
using JetBrains.Util.Media;

namespace JetBrains.UI.RichText;

public sealed class TextStyle
{
  public TextStyle(JetFontStyles fontStyle) => FontStyle = fontStyle;

  public TextStyle(JetFontStyles fontStyle, JetRgbaColor foreColor) : this(fontStyle) => ForeColor = foreColor;

  public static TextStyle FromForeColor(JetRgbaColor foreColor) => new(JetFontStyles.Regular, foreColor);

  public JetRgbaColor? ForeColor { get; }

  public static TextStyle Default => new(JetFontStyles.Regular);

  public JetFontStyles FontStyle { get; set; }
}
