// Stands in for the IDE's registry of highlighter looks: each attribute id is its own look.
using JetBrains.Application;

namespace JetBrains.TextControl.DocumentMarkup;

[ShellComponent]
public class HighlightingAttributeRegistry : IHighlightingAttributeRegistry
{
  public HighlighterAttributes GetAttributes(string attributeId) => new(attributeId);
}
