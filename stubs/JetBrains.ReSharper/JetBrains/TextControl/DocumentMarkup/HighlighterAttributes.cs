// Stands in for the IDE's look of a highlighter, known by its attribute id.

namespace JetBrains.TextControl.DocumentMarkup;

public sealed record HighlighterAttributes(string? AttributeId)
{
  public static readonly HighlighterAttributes UNDEFINED = new((string?)null);
}
