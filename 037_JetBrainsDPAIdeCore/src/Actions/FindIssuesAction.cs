/*
 * Menu entry bound to Ctrl+F that runs a callback supplied by the data context under
 * RequestFocusInSearch.
 */
using System;
using DPA.Core.Actions;
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.FindIssuesActionText), DefaultShortcutText = "Ctrl+F")]
  public class FindIssuesAction : IExecutableAction
  {
    public bool Update(IDataContext context, JetBrains.Application.UI.Actions.ActionPresentation presentation,
      JetBrains.Application.UI.Actions.DelegateUpdate nextUpdate)
    {
      // The entry is available only when the context holds that callback. Without it, Update
      // returns false.
      return context.GetData(DpaDataConstants.RequestFocusInSearch) != null;
    }

    public void Execute(IDataContext context, JetBrains.Application.UI.Actions.DelegateExecute nextExecute)
    {
      var action = context.GetData(DpaDataConstants.RequestFocusInSearch);
      // If the callback is missing by the time Execute runs, the null-conditional call does
      // nothing.
      action?.Invoke();
    }
  }
}
