// Stands in for the IDE's document members that read text and turn line and column (also as debug info gives them) into an offset.
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel;

public static class DocumentTextEx
{
  public static string GetText(this IDocument document) => document.Buffer.GetText();

  public static string GetText(this IDocument document, TextRange range) => document.GetText().Substring(range.StartOffset, range.Length);

  public static Int32<DocColumn> GetLineLength(this IDocument document, Int32<DocLine> line) => new(document.Lines[line.Value].Length);

  /// <summary>The range between two places given as debug info gives them (lines and columns from 1); invalid where one lies outside the text.</summary>
  public static TextRange TextRangeFromSequencePointCoords(this IDocument document, Int32<DocLine> startLine, Int32<DocColumn> startColumn, Int32<DocLine> endLine, Int32<DocColumn> endColumn)
  {
    var lines = document.Lines;
    int? OffsetOf(Int32<DocLine> line, Int32<DocColumn> column) =>
      line.Value >= 1 && line.Value <= lines.Length && column.Value >= 1 && column.Value <= lines[line.Value - 1].Length + 1
        ? document.GetLineStartOffset(new Int32<DocLine>(line.Value - 1)) + column.Value - 1
        : null;
    return OffsetOf(startLine, startColumn) is { } start && OffsetOf(endLine, endColumn) is { } end && start <= end ? new TextRange(start, end) : TextRange.InvalidRange;
  }

  public static int GetOffsetByCoords(this IDocument document, DocumentCoords coords) =>
    document.GetLineStartOffset(coords.Line) + coords.Column.Value;
}
