// Stands in for the IDE's host of documents open in the editor.
using System;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;

namespace JetBrains.RdBackend.Common.Features.Documents;

public interface IDocumentHost
{
  /// <summary>Calls the handler for each open document, with a lifetime that ends when it closes, its key and its moniker.</summary>
  void ViewDocuments(Lifetime lifetime, Action<Lifetime, string, IDocument, string> handler);
}
