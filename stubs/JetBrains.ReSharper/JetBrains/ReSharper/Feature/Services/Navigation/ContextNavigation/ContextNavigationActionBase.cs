// Stands in for the IDE's action that runs its context navigation provider from the editor's context.
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public abstract class ContextNavigationActionBase<TProvider> : IExecutableAction where TProvider : IContextNavigationProvider, new()
{
  public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) => new TProvider().IsAvailable(context);

  public void Execute(IDataContext context, DelegateExecute nextExecute) => new TProvider().Execute(context);
}
