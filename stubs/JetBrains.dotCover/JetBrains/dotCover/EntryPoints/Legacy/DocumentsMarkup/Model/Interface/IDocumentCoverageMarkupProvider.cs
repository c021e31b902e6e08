// Stands in for the coverage engine's source of the coverage of open documents.
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public interface IDocumentCoverageMarkupProvider
{
  IDocumentCoverageMarkup? TryGetOrCreateCoverageMarkup(IDocument document, Lifetime lifetime);
}
