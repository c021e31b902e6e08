// Stands in for the IDE's editor of a document.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl;

public interface ITextControl
{
  IDocument Document { get; }

  TextControlCaret Caret { get; }

  /// <summary>Lives while the editor is open: the stand-in's editors close with their host's lifetime.</summary>
  Lifetimes.Lifetime Lifetime => Lifetimes.Lifetime.Eternal;
}
