/*
 * Connects the solution-coverage browser to the Rider protocol model. On construction it clears
 * the browser's workspace id, forwards activation requests, and turns coverage notifications into
 * a busy flag, background progress tasks and IDE notifications. It also binds each
 * solution-coverage workspace: it builds a presentation and a Rider workspace, registers them
 * under the workspace id and publishes that id while the workspace lives. Once the presentation
 * has a snapshot container, its data-slice-type presenter is wired both ways with the protocol
 * view model for as long as that container lasts.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.BindableLinq.DataFlow;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Presenter.Interface;
using JetBrains.dotCover.EntryPoints.Rider.Backend.RdModel;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Workspaces;
using JetBrains.dotCover.Model.Interface.Presentation;
using JetBrains.dotCover.Resources;
using JetBrains.dotCover.Workspace;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.ProjectsHost.SolutionHost.Progress;
using JetBrains.Rd.Base;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.UnitTestFramework.Initialization;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.UI.Session;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.SolutionCoverage
{
    [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
    internal class RiderSolutionCoverageBrowser
    {
        /// <summary>
        /// All wiring happens here. Each subscription lasts for the component lifetime, or for a
        /// shorter nested lifetime derived from it.
        /// </summary>
        public RiderSolutionCoverageBrowser(
            Lifetime lifetime,
            [NotNull] RiderWorkspaceFactory riderWorkspaceFactory,
            [NotNull] SolutionModel solutionModel,
            [NotNull] NotificationsModel rdNotificationsModel,
            [NotNull] ISolution solution,
            [NotNull] IWorkspacePresentationFactory workspacePresentationFactory,
            [NotNull] ISolutionCoverageWorkspaceController solutionCoverageWorkspaceController,
            [NotNull] ISolutionCoverageBrowserActivator activator,
            [NotNull] ISolutionCoverageNotificationsSink notificationsSink,
            [NotNull] IUnitTestingInitializationAwaiter unitTestingInitializationAwaiter,
            [NotNull] IUnitTestSessionRepository unitTestSessionRepository,
            [NotNull] IUnitTestElementRepository unitTestElementRepository,
            [NotNull] IRiderCoveringTestsPopupsHost riderCoveringTestsPopupsHost,
            [NotNull] IUnitTestSessionConductor unitTestSessionConductor,
            [NotNull] ISolutionCoverageAnalyzableElementsProvider analyzableElementsProvider,
            [NotNull] IContinuousTestingController continuousTestingController,
            [NotNull] ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
            [NotNull] IUnitTestSessionManager unitTestSessionManager,
            [NotNull] BackgroundProgressManager backgroundProgressManager)
        {
            var dotCoverModel = solutionModel.GetCurrentSolution().GetDotCoverModel();
            // Starts with no workspace id, so the frontend sees no bound workspace until
            // BindWorkspace publishes one.
            dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = null;

            activator.ActivationRequested.Advise(
                lifetime,
                () => dotCoverModel.SolutionCoverageBrowser.ActivationRequested());

            // Counts the None-typed notifications currently present in the sink. Each one stands
            // for a running operation rather than a message to show.
            var operationsCount = new Property<int>("RiderSolutionCoverageBrowser.OperationsCount");

            // For example, two such notifications give a count of 2, and IsBusy stays true until
            // both are removed and the count drops to 0.
            operationsCount.ForEachValue(lifetime, (_, count) =>
                dotCoverModel.SolutionCoverageBrowser.IsBusy.Value = count > 0);

            notificationsSink.Notifications.ForEachItem(
                lifetime,
                (notificationLifetime, notification) =>
                {
                    if (notification.type == NotificationType.None)
                    {
                        // Bracket increments the count now and decrements it when the notification
                        // leaves the collection, so the count stays balanced.
                        notificationLifetime.Bracket(
                            () => operationsCount.Value++,
                            () => operationsCount.Value--);

                        var backgroundProgress = BackgroundProgressBuilder.Create()
                            .WithTitle(Strings.CoverageAnalysis)
                            .WithHeader(Strings.UnitTestCoverageNotification.FormatEx(notification.message))
                            .AsNonCancelable()
                            .AsIndeterminate();

                        // The progress task is tied to the notification's lifetime, so it
                        // disappears when the notification is removed.
                        backgroundProgressManager.AddNewTask(notificationLifetime, backgroundProgress);
                    }
                });

            // Reacts only to additions. None-typed items are skipped here because the handler
            // above already shows them as progress.
            notificationsSink.Notifications.AddRemove.Advise_Add(
                lifetime,
                args =>
                {
                    var (type, message) = args.Value;
                    if (type == NotificationType.None)
                        return;
                    var isError = type == NotificationType.Error;
                    // Any type other than None and Error is reported as a warning.
                    var entryType = isError
                        ? RdNotificationEntryType.ERROR
                        : RdNotificationEntryType.WARN;
                    var notification = new NotificationModel(
                        solution.GetRdProjectId(),
                        Strings.UnitTestCoverage,
                        message,
                        isError,
                        entryType,
                        new List<NotificationHyperlink>(),
                        null,
                        null);

                    rdNotificationsModel.Notification(notification);
                });

            // The subscription handles later bindings. The following TryExecuteWithWorkspace call
            // lets BindWorkspace also run right away for the current workspace.
            solutionCoverageWorkspaceController.BoundToWorkspace.Advise(lifetime, BindWorkspace);
            solutionCoverageWorkspaceController.TryExecuteWithWorkspace(BindWorkspace);

            void BindWorkspace(IWorkspace workspace)
            {
                // The intersection ends when either the component or the workspace ends, and all
                // per-workspace bindings below hang off it.
                var workspaceLifetime = Lifetime.DefineIntersection(lifetime, workspace.Lifetime).Lifetime;

                // The listed unit-testing services are handed to the presentation factory together
                // with the workspace.
                var workspacePresentation = workspacePresentationFactory.CreatePresentation(
                    workspaceLifetime,
                    workspace,
                    new object[]
                    {
                        unitTestingInitializationAwaiter,
                        unitTestSessionRepository,
                        unitTestElementRepository,
                        riderCoveringTestsPopupsHost,
                        unitTestSessionConductor,
                        notificationsSink,
                        analyzableElementsProvider,
                        continuousTestingController,
                        missingCoverageInfoTracker,
                        unitTestSessionManager
                    });

                var rdSolutionCoverageBrowser = riderWorkspaceFactory.CreateRiderWorkspace(
                    workspaceLifetime,
                    workspacePresentation);

                var workspaceId = workspace.GetComponent<WorkspaceId>();
                // The entry is keyed by the workspace id as a string and is removed from
                // Workspaces when workspaceLifetime ends.
                dotCoverModel.Workspaces.Add(workspaceLifetime, workspaceId.ToString(), rdSolutionCoverageBrowser);
                dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = workspaceId.ToString();

                // Clears the published id when this workspace's lifetime ends.
                workspaceLifetime.OnTermination(
                    () => { dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = null; });

                // WhenNotNull runs the binding for each non-null container. The snapshot lifetime
                // ends when the container changes or the workspace lifetime ends.
                workspacePresentation
                    .GetComponent<ISnapshotPresentationProvider>()
                    .SnapshotPresentationContainer.WhenNotNull(workspaceLifetime, (snapshotLifetime, container) =>
                    {
                        BindSolutionCoverageBrowser(snapshotLifetime,
                            dotCoverModel.SolutionCoverageBrowser,
                            container.GetComponent<IDataSliceTypeFeaturePresenter>());
                    });
            }
        }

        /// <summary>
        /// Pushes availability, the list of slice types and the current selection into the protocol
        /// view model. It also routes the frontend's change requests back into the presenter.
        /// </summary>
        private void BindSolutionCoverageBrowser(Lifetime lifetime, RdDotCoverSolutionCoverageBrowserViewModel rdViewModel,
            IDataSliceTypeFeaturePresenter viewModel)
        {
            viewModel.IsAvailable.FlowIntoRd(lifetime, rdViewModel.IsDataSliceTypeAvailable);

            // Each later change to the list is re-sent as a whole.
            viewModel.AllDataSliceTypes.ToSignal(lifetime).Advise(lifetime, SetAllDataSliceTypes);

            viewModel.SelectedDataSliceType.FlowIntoRd(lifetime, rdViewModel.SelectedDataSliceType,
                dataSliceType => dataSliceType.ToRd());

            // A frontend request is converted back from its protocol form and set on the
            // presenter. The FlowIntoRd binding above then reflects the new selection back to the
            // frontend.
            rdViewModel.ChangeDataSliceType.Advise(lifetime, dataSliceType =>
                viewModel.SelectedDataSliceType.SetValue(dataSliceType.FromRd()));

            // Sends the current list once, so the frontend has it before any change is signalled.
            SetAllDataSliceTypes(viewModel.AllDataSliceTypes);

            // Converts the slice types to their protocol values and replaces the whole protocol
            // list with the materialized result.
            void SetAllDataSliceTypes(IEnumerable<DataSliceType> dataSliceTypes) =>
                rdViewModel.AllDataSliceTypes.Set(dataSliceTypes
                    .ToRd()
                    .ToList());
        }
    }
}
