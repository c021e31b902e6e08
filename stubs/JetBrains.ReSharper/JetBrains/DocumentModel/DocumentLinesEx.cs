// Stands in for the IDE's document members by line and offset, over the stand-in document's lines joined by line breaks.
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel;

public static class DocumentLinesEx
{
  public static Int32<DocLine> GetLineCount(this IDocument document) => new(document.Lines.Length);

  public static int GetLineStartOffset(this IDocument document, Int32<DocLine> line) =>
    document.Lines.Take(line.Value).Sum(text => text.Length + 1);

  public static int GetLineEndOffsetNoLineBreak(this IDocument document, Int32<DocLine> line) =>
    document.GetLineStartOffset(line) + document.Lines[line.Value].Length;

  public static string GetLineText(this IDocument document, Int32<DocLine> line) => document.Lines[line.Value];

  public static IRangeMarker CreateRangeMarker(this TextRange range, IDocument document) =>
    new RangeMarker(new DocumentRange(document, range.StartOffset, range.EndOffset));
}
