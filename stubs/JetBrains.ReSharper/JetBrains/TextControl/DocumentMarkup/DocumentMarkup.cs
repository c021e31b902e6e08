// Stands in for the IDE's markup of an open document: the highlighters drawn over it.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl.DocumentMarkup;

public class DocumentMarkup
{
  public DocumentMarkup(IDocument document) => Document = document;

  public IDocument Document { get; }
}
