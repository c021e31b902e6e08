// Stands in for the host platform's action that needs a precondition before it updates.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IActionWithUpdateRequirement
{
  IActionRequirement GetRequirement(IDataContext dataContext);
}
