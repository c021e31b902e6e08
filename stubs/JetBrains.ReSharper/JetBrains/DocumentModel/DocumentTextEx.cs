// Stands in for the IDE's document members that read text and turn line and column into an offset.
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel;

public static class DocumentTextEx
{
  public static string GetText(this IDocument document) => document.Buffer.GetText();

  public static string GetText(this IDocument document, TextRange range) => document.GetText().Substring(range.StartOffset, range.Length);

  public static Int32<DocColumn> GetLineLength(this IDocument document, Int32<DocLine> line) => new(document.Lines[line.Value].Length);

  public static int GetOffsetByCoords(this IDocument document, DocumentCoords coords) =>
    document.GetLineStartOffset(coords.Line) + coords.Column.Value;
}
