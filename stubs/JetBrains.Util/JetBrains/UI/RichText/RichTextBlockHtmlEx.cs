// Stands in for the platform's HTML form of formatted text; a missing block gives no HTML.
using System.Linq;
using System.Net;

namespace JetBrains.UI.RichText;

public static class RichTextBlockHtmlEx
{
  public static string? ToHtml(this RichTextBlock? block) =>
    block == null ? null : string.Join("<br/>", block.Lines.Select(line => WebUtility.HtmlEncode(line.Text)));
}
