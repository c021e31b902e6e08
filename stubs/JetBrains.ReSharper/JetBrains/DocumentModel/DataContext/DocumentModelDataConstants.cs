// Stands in for the IDE's keys of document data in a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.DocumentModel.DataContext;

public static class DocumentModelDataConstants
{
  public static readonly DataConstant<IDocument> DOCUMENT = new("DOCUMENT");

  public static readonly DataConstant<DocumentEditorContext> EDITOR_CONTEXT = new("EDITOR_CONTEXT");
}
