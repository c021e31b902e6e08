/*
 * Builds the hover text of a DPA highlighter. The frame aggregator supplies the issues through the
 * highlighting's frames, each issue once. They are grouped by issue type, and each group goes to
 * that type's tooltip provider. The non-null texts are joined, one per line.
 */
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.PsiComponents;
using JetBrains.Annotations;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.RichText;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The tooltip of a DPA highlighter: the tooltips of its issues, each issue type's from that type's provider, one
  /// type a line.
  /// </summary>
  [UsedImplicitly]
  public class HighlightingTooltipProvider : IHighlighterTooltipProvider
  {
    private readonly FrameAggregator myFrameAggregator;
    private readonly IIssueTypeServiceLocator<IIssueTooltipProvider> myTooltipProviders;

    public HighlightingTooltipProvider(FrameAggregator frameAggregator, IIssueTypeServiceLocator<IIssueTooltipProvider> tooltipProviders)
    {
      myFrameAggregator = frameAggregator;
      myTooltipProviders = tooltipProviders;
    }

    [CanBeNull]
    public RichText GetTooltip(FrameInfosHighlighting highlighting)
    {
      // A provider returns null for issues it doesn't match, and those groups are dropped. With no
      // line left, the tooltip is null rather than empty text.
      var lines = HighlightingEx.CollectIssues(highlighting, myFrameAggregator).GroupBy(issue => issue.Type)
        .Select(group => myTooltipProviders[group.Key].GetTooltip(group)?.Text).Where(text => text != null).ToList();
      return lines.Count == 0 ? null : new RichText(string.Join("\n", lines));
    }

    public RichTextBlock TryGetTooltip(IHighlighter highlighter, HighlighterTooltipKind where)
    {
      // A null tooltip gives a null block instead of an empty one.
      if (GetTooltip(highlighter.GetHighlighting<FrameInfosHighlighting>()) is not { } tooltip) return null;
      var block = new RichTextBlock();
      block.Add(tooltip);
      return block;
    }
  }
}
