/*
 * Forms the shared base for actions that send selected unit tests to continuous testing.
 * Subclasses pick a SessionAction and supply the test elements. Update and Execute both run
 * IsValid, which rejects an already started continuous testing session and a null element set.
 * Execute also needs the solution's controller and then calls SetTests or AppendTests without
 * joining the current run.
 */
using System;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.Application.UI.Actions;
using IExecutableAction = JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction;
using ActionPresentation = JetBrains.Application.UI.Actions.ActionPresentation;
using DelegateUpdate = JetBrains.Application.UI.Actions.DelegateUpdate;
using DelegateExecute = JetBrains.Application.UI.Actions.DelegateExecute;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.DataContext;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.Feature.Services.Actions;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.Psi.Files;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions
{
  public abstract class DotCoverTestsToContinuousTestingActionBase : IExecutableAction, IActionWithUpdateRequirement, IActionWithExecuteRequirement
  {
    /// <summary>
    /// Chosen per subclass; Execute switches on it to pick the controller method.
    /// </summary>
    protected abstract SessionAction Action { get; }

    protected enum SessionAction
    {
      Set,
      Add
    }

    public IActionRequirement GetRequirement(IDataContext dataContext)
    {
      // Requires the current PSI file when a document is in context, and otherwise a commit of all
      // documents.
      return dataContext.GetData(DocumentModelDataConstants.DOCUMENT) != null ? (IActionRequirement)CurrentPsiFileRequirement.FromDataContext(dataContext) : CommitAllDocumentsRequirement.TryGetInstance(dataContext);
    }

    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      // Update does not look up the controller, so the action can show as available while Execute
      // finds no controller and returns.
      return IsValid(context, out _, out _);
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var isValid = IsValid(context, out var session, out var testElements);
      if (!isValid)
        return;

      var ctController = context.TryGetContinuousTestingController();
      if (ctController == null)
        return;

      switch (Action)
      {
        case SessionAction.Set:
          // Set and Add differ only in the controller method called; both pass appendToCurrentRun
          // false.
          ctController.SetTests(session, testElements, appendToCurrentRun: false);
          break;
        case SessionAction.Add:
          ctController.AppendTests(session, testElements, appendToCurrentRun: false);
          break;
      }
    }

    private bool IsValid(IDataContext context, out IUnitTestSession session, out UnitTestElements testElements)
    {
      session = context.TryGetSessionFromContextSession();
      // The elements are fetched before the session check, so the subclass is called even when the
      // session makes the action invalid.
      testElements = GetUnitTestElements(context);

      // With no session, or a session that is not a continuous testing session, validity depends
      // only on the elements being non-null.
      if (session != null && session.IsContinuousTestingSession())//we have started session
        return false;

      return testElements != null;
    }

    protected abstract UnitTestElements GetUnitTestElements(IDataContext context);
  }
}
