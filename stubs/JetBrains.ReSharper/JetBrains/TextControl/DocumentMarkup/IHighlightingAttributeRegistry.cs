// Stands in for the IDE's registry of highlighter looks by attribute id.

namespace JetBrains.TextControl.DocumentMarkup;

public interface IHighlightingAttributeRegistry
{
  HighlighterAttributes GetAttributes(string attributeId);
}
