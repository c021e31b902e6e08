// Stands in for the IDE's syntax trees of the solution's files, kept in step with their documents: here they always are.
using System;

namespace JetBrains.ReSharper.Psi.Files;

public interface IPsiFiles
{
  bool AllDocumentsAreCommitted => true;

  void ExecuteAfterCommitAllDocuments(Action action, bool allowReentrancy) => action();

  System.Threading.Tasks.Task StartBackgroundReadOnCommit(JetBrains.Lifetimes.Lifetime lifetime, Action action) =>
    JetBrains.ReSharper.Resources.Shell.ShellLifetimes.StartMainRead(lifetime, action);

  void AssertAllDocumentAreCommitted()
  {
  }
}
