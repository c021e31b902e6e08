// Stands in for the host platform's action manager: here only its data contexts.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.Actions.ActionManager;

public interface IActionManager
{
  DataContexts DataContexts { get; }
}
