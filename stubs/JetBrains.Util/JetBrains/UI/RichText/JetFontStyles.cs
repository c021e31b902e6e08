// Stands in for the platform's font styles of formatted text.
namespace JetBrains.UI.RichText;

public enum JetFontStyles
{
  Regular,
  Bold,
  Italic
}
