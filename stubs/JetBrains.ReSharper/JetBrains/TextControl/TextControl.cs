// Stands in for the IDE's editor of a document.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl;

public sealed class TextControl : ITextControl
{
  public TextControl(IDocument document) => Document = document;

  public IDocument Document { get; }

  public TextControlCaret Caret { get; } = new();
}
