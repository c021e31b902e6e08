// Stands in for the worker library's source of the documents open in the IDE and their texts, which it hands to the worker.
using System;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;

namespace JetBrains.Roslyn.Host.Integration.Documents;

public abstract class RoslynOpenDocumentsProvider
{
  public abstract void ViewDocuments(Lifetime lifetime, Action<Lifetime, string, IDocument> viewAction);

  public abstract string GetText(IDocument document);
}
