// Stands in for the IDE's action that runs its context navigation provider from the editor's context.
using System;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public abstract class ContextNavigationActionBase<TProvider> : IExecutableAction where TProvider : class, IContextNavigationProvider
{
  // A provider with constructor parameters is a shell component.
  private static TProvider Provider() =>
    typeof(TProvider).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<TProvider>() : Shell.Instance.GetComponent<TProvider>();

  public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) => Provider().IsAvailable(context);

  public void Execute(IDataContext context, DelegateExecute nextExecute) => Provider().Execute(context);
}
