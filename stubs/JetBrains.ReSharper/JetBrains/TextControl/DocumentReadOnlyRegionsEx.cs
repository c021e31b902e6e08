// Stands in for the IDE's read-only regions of a document: the stand-in's documents have none.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl;

public static class DocumentReadOnlyRegionsEx
{
  public static bool ContainsReadOnlyRegions(this IDocument document) => false;
}
