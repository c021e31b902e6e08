// Stands in for the host platform's action that needs a precondition before it executes.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IActionWithExecuteRequirement
{
  IActionRequirement GetRequirement(IDataContext dataContext);
}
