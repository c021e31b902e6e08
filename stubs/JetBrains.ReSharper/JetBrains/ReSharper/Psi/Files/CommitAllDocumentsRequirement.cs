// Stands in for the IDE's action precondition that all documents are committed.
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.ReSharper.Psi.Files;

public sealed class CommitAllDocumentsRequirement : IActionRequirement
{
  public static CommitAllDocumentsRequirement TryGetInstance(IDataContext context) => new();
}
