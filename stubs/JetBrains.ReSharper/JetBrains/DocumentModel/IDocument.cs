// Stands in for the IDE's text document: its file and text by lines.

namespace JetBrains.DocumentModel;

public interface IDocument
{
  /// <summary>
  /// The document's file path.
  /// </summary>
  string Moniker { get; }

  string[] Lines { get; }
}
