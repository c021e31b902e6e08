// Stands in for the IDE's factory of documents that live in memory only.

namespace JetBrains.DocumentModel;

public interface IInMemoryDocumentFactory
{
  IDocument CreateSimpleDocumentFromText(string text, string moniker);
}
