// Stands in for the host platform's precondition of an action, such as committed documents.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IActionRequirement
{
}
