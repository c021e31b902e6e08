// Stands in for the IDE's registry of the markups of open documents: one markup per document, made on first request.
using System.Runtime.CompilerServices;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;

namespace JetBrains.TextControl.DocumentMarkup;

[SolutionComponent]
public class DocumentMarkupManager : IDocumentMarkupManager
{
  private readonly ConditionalWeakTable<IDocument, DocumentMarkup> myMarkups = new();

  public IDocumentMarkup? TryGetMarkupModel(IDocument document) => myMarkups.GetValue(document, d => new DocumentMarkup(d));
}
