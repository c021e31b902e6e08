// Stands in for the IDE's editor of a document.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl;

public interface ITextControl
{
  IDocument Document { get; }

  TextControlCaret Caret { get; }
}
