// Stands in for the host platform's action that updates its presentation and executes.
using JetBrains.Application.DataContext;

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IExecutableAction
{
  bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate);

  void Execute(IDataContext context, DelegateExecute nextExecute);
}
