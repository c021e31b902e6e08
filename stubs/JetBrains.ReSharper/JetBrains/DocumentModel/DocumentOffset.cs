// Stands in for the IDE's offset in a document.
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel;

public readonly record struct DocumentOffset(IDocument Document, int Offset)
{
  /// <summary>The offset alone, as the ends of a range are read.</summary>
  public static implicit operator int(DocumentOffset offset) => offset.Offset;

  /// <summary>The line and column (both from 0) of the offset in the document's text.</summary>
  public DocumentCoords ToDocumentCoords()
  {
    var lines = Document.Lines;
    var line = 0;
    var lineStart = 0;
    while (line < lines.Length - 1 && lineStart + lines[line].Length + 1 <= Offset)
      lineStart += lines[line++].Length + 1;
    return new DocumentCoords(new Int32<DocLine>(line), new Int32<DocColumn>(Offset - lineStart));
  }
}
