// Stands in for the IDE's editor state of a user action: where the caret is.

namespace JetBrains.DocumentModel.DataContext;

public sealed class DocumentEditorContext
{
  public DocumentEditorContext(int caretOffset) => CaretOffset = caretOffset;

  public int CaretOffset { get; }
}
