// Stands in for the IDE's protocol model of a tooltip given as HTML.

namespace JetBrains.Rider.Model;

public sealed class HtmlStringTooltipModel : TooltipModel
{
  public HtmlStringTooltipModel(string? html) => Html = html;

  public string? Html { get; }
}
