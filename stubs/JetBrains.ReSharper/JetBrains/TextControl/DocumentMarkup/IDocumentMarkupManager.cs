// Stands in for the IDE's registry of the markups of open documents.
using JetBrains.DocumentModel;

namespace JetBrains.TextControl.DocumentMarkup;

public interface IDocumentMarkupManager
{
  IDocumentMarkup? TryGetMarkupModel(IDocument document);

  IDocumentMarkup GetMarkupModel(IDocument document) => TryGetMarkupModel(document)!;
}
