/*
 * Provides one checkable menu action that either toggles continuous testing or appends the current
 * session's tests to it. IsValid resolves the session from the context and the controller from the
 * solution, and a controller alone makes the action usable. Update and Execute make the same
 * choice. A missing session, or one that is already a continuous testing session, means toggle;
 * otherwise the session's criterion is appended.
 */
using System;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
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
    [Action(typeof(Strings), "DotCoverAppendAndEnableContinuousTestingActionText", Icon = typeof(DotCoverThemedIcons.UnitTestingAppendToContinuousTestingSession))]
    public class DotCoverAppendAndEnableContinuousTestingAction : ICheckableAction, IActionWithUpdateRequirement, IActionWithExecuteRequirement
    {
        public IActionRequirement GetRequirement(IDataContext dataContext)
        {
            // When a document is in context, the action requires the current PSI file; otherwise
            // it asks for all documents to be committed.
            return dataContext.GetData(DocumentModelDataConstants.DOCUMENT) != null ? (IActionRequirement)CurrentPsiFileRequirement.FromDataContext(dataContext) : CommitAllDocumentsRequirement.TryGetInstance(dataContext);
        }

        public bool Update(IDataContext context, CheckedActionPresentation presentation)
        {
            var isValid = IsValid(context, out var session, out var ctController);
            if (!isValid)
            {
                presentation.Visible = false;
                return false;
            }

            var ctEnabled = ctController.ContinuousTestingEnabled();
            // A null session counts as not being a continuous testing session, so it is never
            // dereferenced.
            var ctSession = session != null && session.IsContinuousTestingSession();

            presentation.Visible = true;
            presentation.Image = DotCoverThemedIcons.UnitTestingAppendToContinuousTestingSession.Id;
            // The action is checked only for a continuous testing session with testing enabled.
            // For example, a non-continuous session with testing enabled stays unchecked and shows
            // the append text.
            presentation.Checked = ctSession && ctEnabled;
            presentation.Text = ctSession ? (ctEnabled ? Strings.ContinuousTestingTurnOff : Strings.ContinuousTestingTurnOn) : Strings.DotCoverAppendAndEnableContinuousTestingActionText;
            return true;
        }

        public void Execute(IDataContext context)
        {
            var isValid = IsValid(context, out var session, out var ctController);
            if (!isValid)
                return;
            // This mirrors Update: with no session or a continuous testing session, the label
            // offered Turn On or Turn Off, so execution toggles.
            if (session == null || session.IsContinuousTestingSession())
            {
                ctController.ToggleContinuousTesting();
                return;
            }

            // Appends the tests selected by the session's criterion and joins the current run.
            ctController.AppendTests(session, new UnitTestElements(session.Criterion.GetValue()), appendToCurrentRun: true);
        }

        private static bool IsValid(IDataContext context, out IUnitTestSession session, out IContinuousTestingController ctController)
        {
            // The session may be null, because only the controller decides validity.
            session = context.TryGetSessionFromContextSession();

            ctController = context.TryGetContinuousTestingController();
            if (ctController == null)
                return false;
            return true;
        }
    }
}
