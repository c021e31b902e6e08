// Stands in for the IDE's text document: its file and text by lines.

namespace JetBrains.DocumentModel;

public interface IDocument
{
  /// <summary>
  /// The document's file path.
  /// </summary>
  string Moniker { get; }

  string[] Lines { get; }

  /// <summary>
  /// The whole text, lines joined by line breaks.
  /// </summary>
  DocumentRange DocumentRange => new(this, 0, System.Linq.Enumerable.Sum(Lines, line => line.Length + 1));
}
