// Stands in for the IDE's range of text in a document.
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public readonly record struct DocumentRange(IDocument Document, DocumentOffset StartOffset, DocumentOffset EndOffset)
{
  public DocumentRange(IDocument document, int startOffset, int endOffset)
    : this(document, new DocumentOffset(document, startOffset), new DocumentOffset(document, endOffset))
  {
  }

  public DocumentRange(IDocument document, TextRange range) : this(document, range.StartOffset, range.EndOffset)
  {
  }

  public TextRange TextRange => new(StartOffset, EndOffset);

  /// <summary>
  /// False for a range of text that is in no document.
  /// </summary>
  public bool IsValid() => Document != null && StartOffset <= EndOffset;

  public bool Contains(TextRange range) => StartOffset <= range.StartOffset && range.EndOffset <= EndOffset;
}
