// Stands in for the IDE's factory of documents that live in memory only.
using JetBrains.Application;

namespace JetBrains.DocumentModel;

[ShellComponent]
public sealed class InMemoryDocumentFactory : IInMemoryDocumentFactory
{
  public IDocument CreateSimpleDocumentFromText(string text, string moniker) => new InMemoryDocument(text, moniker);
}
