// Stands in for the IDE's action precondition that the current file's syntax tree is ready.
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.ReSharper.Psi.Files;

public sealed class CurrentPsiFileRequirement : IActionRequirement
{
  public static CurrentPsiFileRequirement FromDataContext(IDataContext context) => new();
}
