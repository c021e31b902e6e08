// Stands in for the profiler libraries' text of a filter value, with its tooltip.
using JetBrains.UI.RichText;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class FilterPresentationModel
{
  private FilterPresentationModel(string text, string tooltip)
  {
    Text = text;
    Tooltip = tooltip;
  }

  public string Text { get; }

  public string Tooltip { get; }

  public static FilterPresentationModel TextWithTooltip(string text, string tooltip) => new(text, tooltip);

  public RichText ToRichText() => new(Text);
}
