// Stands in for the platform's reader of simple markdown (bold marks) into formatted text.
using JetBrains.UI.RichText;

namespace JetBrains.Util.RichText;

public static class RichTextFromSimpleMarkdown
{
  public static UI.RichText.RichText Convert(string markdown) => new(markdown.Replace("**", ""));
}
