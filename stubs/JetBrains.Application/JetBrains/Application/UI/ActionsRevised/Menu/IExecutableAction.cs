// Stands in for the platform's executable action: updated to tell whether it is available, then executed in a data context.
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;

namespace JetBrains.Application.UI.ActionsRevised.Menu
{
  public interface IExecutableAction
  {
    bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate);

    void Execute(IDataContext context, DelegateExecute nextExecute);
  }
}
