// Stands in for the IDE's joining of a text range to its document.
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public static class DocumentRangeEx
{
  public static DocumentRange CreateDocumentRange(this TextRange range, IDocument document) => new(document, range.StartOffset, range.EndOffset);
}
