// Stands in for the IDE's range of text in a document.
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public readonly record struct DocumentRange(IDocument Document, int StartOffset, int EndOffset)
{
  public TextRange TextRange => new(StartOffset, EndOffset);

  public bool Contains(TextRange range) => StartOffset <= range.StartOffset && range.EndOffset <= EndOffset;
}
