// Stands in for the IDE's text document: its file (null for a sandbox document) and its text, also by lines.
using JetBrains.Text;
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public interface IDocument
{
  VirtualFileSystemPath? Location { get; }

  IBuffer Buffer { get; }

  /// <summary>
  /// The document's file path.
  /// </summary>
  string Moniker => Location?.FullPath ?? "";

  string[] Lines => Buffer.GetText().Split('\n');

  /// <summary>
  /// The whole text, lines joined by line breaks.
  /// </summary>
  DocumentRange DocumentRange => new(this, 0, System.Linq.Enumerable.Sum(Lines, line => line.Length + 1));

  /// <summary>
  /// Only an in-memory document can be edited.
  /// </summary>
  void InsertText(int offset, string text, TextModificationSide side) => throw new System.NotSupportedException($"{Moniker} is read-only");
}
