/*
 * Shows a popup that lists the tests covering a code entity, fills it in the background and keeps
 * it current in the Rider protocol model. Each call creates a popup with its own lifetime, which
 * ends when the frontend closes it. One free-threaded task per TestsGetter puts tests into a
 * shared, locked dictionary, and a 300 ms grouping event pushes them to the model by sorting a
 * snapshot and patching the model list on the main thread. Result updates from the unit-test
 * framework adjust collected entries and the failed and outdated counters, which reach the model
 * through a separate 100 ms grouping event. The popup is registered in the model on the first push
 * and marked finished once collection has completed and no push is pending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Shared.Tasks;
using JetBrains.dotCover.Shared.Util;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Backend.Features.UnitTesting;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Popups;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.UI;
using JetBrains.Threading;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.Collections;
using JetBrains.Util.Concurrency;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup
{
    /// <summary>
    /// One instance per solution serves every popup; all per-popup state lives in locals captured
    /// by the closures of ShowPopupWithContext.
    /// </summary>
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    internal class RiderCoveringTestsPopupsHost : IRiderCoveringTestsPopupsHost
    {
        private readonly IIconHost myIconHost;
        private readonly Lifetime myLifetime;
        private readonly ILogger myLogger;
        private readonly RdDotCoverCoveringTestsPopupsHost myRdPopupsHost;
        private readonly IShellLocks myShellLocks;
        private readonly IDotCoverStatistics myStatistics;
        private readonly IComparer<RdDotCoverCoveringTest> myTestsComparer;
        private readonly IUnitTestResultManager myUnitTestResultManager;

        public RiderCoveringTestsPopupsHost(Lifetime lifetime,
            SolutionModel solutionModel, IUnitTestResultManager unitTestResultManager, IIconHost iconHost,
            IShellLocks shellLocks, ILogger logger, IDotCoverStatistics statistics)
        {
            myLifetime = lifetime;
            myUnitTestResultManager = unitTestResultManager;
            myIconHost = iconHost;
            myShellLocks = shellLocks;
            myLogger = logger;
            myStatistics = statistics;
            // The model host through which popups reach the frontend, taken from the current
            // solution once at construction.
            myRdPopupsHost = solutionModel.GetCurrentSolution().GetDotCoverModel().CoveringTestsPopupsHost;
            myTestsComparer = Comparer<RdDotCoverCoveringTest>.Create(CompareRdTests);
        }

        /// <summary>
        /// Places the popup at a character offset in the editor and otherwise behaves like
        /// ShowPopupWithContext.
        /// </summary>
        public void ShowPopupInEditor(string coveredEntityName, int editorOffset, params TestsGetter[] testsGetters)
        {
            RdPopupWindowContextBase windowContext = new RdEditorOffsetPopupWindowContext(editorOffset);
            ShowPopupWithContext(coveredEntityName, windowContext, testsGetters);
        }

        public void ShowPopupWithContext(string coveredEntityName, RdPopupWindowContextBase windowContext,
            params TestsGetter[] testsGetters)
        {
            myStatistics.DotCoverEngaged(StatsFeature.CoveringTestsPopup);

            // Child of the component lifetime; ending it stops both grouping events, the result
            // subscription, the collectors and the popup's model entry.
            LifetimeDefinition popupLifetimeDef = Lifetime.Define(myLifetime);
            RdDotCoverCoveringTestsPopup popup = new RdDotCoverCoveringTestsPopup(coveredEntityName);
            // Closing the popup in the frontend terminates the popup lifetime, so a closed popup
            // gets no further updates.
            popup.Close.AdviseOnce(myLifetime, _ => { popupLifetimeDef.Terminate(); });
            RdDotCoverCoveringTestsPopupWithContext popupWithContext =
                new RdDotCoverCoveringTestsPopupWithContext(popup, windowContext);
            Guid popupId = Guid.NewGuid();

            // Keyed by session id plus element id, so a test seen in two sessions is listed twice,
            // while repeats within one session are dropped.
            DictionaryEvents<RdDotCoverCoveringTestId, RdDotCoverCoveringTest> collectedTests =
                new DictionaryEvents<RdDotCoverCoveringTestId, RdDotCoverCoveringTest>(
                    "RiderCoveringTestsPopupsHost.CollectedTests") { SuppressItemErrors = true };
            ConcurrentDictionary<Guid, IUnitTestSession> sessions =
                new ConcurrentDictionary<Guid, IUnitTestSession>();
            bool collectTestsTaskFinished = false;

            // Each incoming signal prolongs the 300 ms wait, so a burst of added tests produces
            // one model update after the burst settles.
            FreeThreadedGroupingEvent updateTestsInModelGroupingEvent =
                new FreeThreadedGroupingEvent(popupLifetimeDef.Lifetime, myShellLocks.Tasks,
                    GroupingEventProlongation.ProlongForEachIncomingSignal, 300.Milliseconds(),
                    () => UpdateTestsInModelAsync(popupLifetimeDef.Lifetime, popup, collectedTests, sessions))
                {
                    DontBlockLifetimeTerminationOnOutgoingSignal = true
                };

            updateTestsInModelGroupingEvent.Outgoing.Advise(popupLifetimeDef.Lifetime, () =>
            {
                // Runs on the main thread because both the popup properties and the model host map
                // are touched here.
                myShellLocks.Tasks.StartNew(popupLifetimeDef.Lifetime, Scheduling.MainGuard, () =>
                {
                    // Finished is set only when the collectors have completed and no grouped
                    // update is still pending or running; an earlier outgoing signal leaves it
                    // false.
                    if (collectTestsTaskFinished && updateTestsInModelGroupingEvent.GetStatus() ==
                        GroupingEventStatus.AllActivitiesFinished)
                    {
                        popup.Finished.Value = true;
                    }

                    // Outgoing fires many times per popup; the popup is added to the model only on
                    // the first signal, with the popup lifetime as the entry's lifetime.
                    if (!myRdPopupsHost.Popups.ContainsKey(popupId))
                    {
                        myRdPopupsHost.Popups.Add(popupLifetimeDef.Lifetime, popupId, popupWithContext);
                    }
                });
            });

            // Every insertion into the dictionary feeds the 300 ms grouping event.
            collectedTests.AddRemove.Advise(popupLifetimeDef.Lifetime, _ =>
            {
                updateTestsInModelGroupingEvent.FireIncoming();
            });
            // The collectors and the result-update handler write these counters under the
            // dictionary lock; the model gets their values at most every 100 ms.
            Property<int> failedTestCount = new Property<int>("RiderCoveringTestsPopupsHost.FailedTestCount");
            Property<int> outdatedTestCount =
                new Property<int>("RiderCoveringTestsPopupsHost.OutdatedTestCount");
            GroupingEvent updateTestCountInModelGroupingEvent = myShellLocks.CreateGroupingEvent(
                popupLifetimeDef.Lifetime, "RiderCoveringTestsPopupsHost.UpdateTestCountInModel",
                100.Milliseconds(), () =>
                {
                    popup.FailedTestCount.Value = failedTestCount.Value;
                    popup.OutdatedTestCount.Value = outdatedTestCount.Value;
                });
            failedTestCount.Change.FlowInto(popupLifetimeDef.Lifetime, updateTestCountInModelGroupingEvent.Incoming);
            outdatedTestCount.Change.FlowInto(popupLifetimeDef.Lifetime, updateTestCountInModelGroupingEvent.Incoming);

            Task collectTestsTask = CollectTestsAsync(popupLifetimeDef.Lifetime, collectedTests, sessions,
                failedTestCount, outdatedTestCount, testsGetters);
            collectTestsTask.LogOnFaulted(myLogger);
            // Holds the id of each session while it is not idle, so TestsAreRunning on the popup
            // is true whenever at least one listed session is running tests.
            ListEvents<Guid> runningSessions = new ListEvents<Guid>("RiderCoveringTestsPopupsHost.RunningSessions");
            runningSessions.CreateIsNotEmpty(popupLifetimeDef.Lifetime).ForEachValue(popupLifetimeDef.Lifetime,
                (_, value) => popup.TestsAreRunning.Value = value);
            // Runs on the main thread only if every collector completed; if any collector faulted
            // or was cancelled, no session tracking starts and Finished stays false.
            collectTestsTask.ContinueWith(_ =>
                {
                    collectTestsTaskFinished = true; // no synchronization needed
                    foreach (IUnitTestSession session in sessions.Values)
                    {
                        // Each time a session stops being idle, its id is added for that busy
                        // period and leaves the list when the session becomes idle again.
                        session.IsIdle.WhenFalse(popupLifetimeDef.Lifetime,
                            lt => runningSessions.Add(lt, session.Id));
                    }
                    // Fires the outgoing signal directly, so the popup is registered and can be
                    // marked finished even when no test was collected and the dictionary never
                    // changed.
                    updateTestsInModelGroupingEvent.FireOutgoing(false, true);
                },
                popupLifetimeDef.Lifetime, TaskContinuationOptions.OnlyOnRanToCompletion,
                myShellLocks.Tasks.GuardedMainThreadScheduler);
        }

        /// <summary>
        /// The snapshot and sort happen before the switch to the main thread, so only the model
        /// patching runs there.
        /// </summary>
        private async Task UpdateTestsInModelAsync(Lifetime popupLifetime, RdDotCoverCoveringTestsPopup popup,
            IReadOnlyDictionary<RdDotCoverCoveringTestId, RdDotCoverCoveringTest> collectedTests,
            IReadOnlyDictionary<Guid, IUnitTestSession> sessions)
        {
            await myShellLocks.Tasks.YieldIfNeeded(popupLifetime);

            List<RdDotCoverCoveringTest> sortedTestList;
            // Uses the same lock as the collectors and the result-update handler, so the snapshot
            // never sees a half-finished insert.
            lock (collectedTests)
            {
                sortedTestList = collectedTests.Values.ToList();
            }
            sortedTestList.Sort(myTestsComparer);

            await myShellLocks.Tasks.YieldToIfNeeded(popupLifetime, Scheduling.MainGuard);

            // Session names are only added, never changed, for the sessions seen so far.
            foreach (var (sessionId, unitTestSession) in sessions)
            {
                if (!popup.SessionNames.ContainsKey(sessionId))
                {
                    popup.SessionNames[sessionId] = unitTestSession.Name.Value;
                }
            }

            // Patches the model list in place and replaces a slot only when its test id differs,
            // so rows already in place are not resent; for example, model [A,B] and sorted [A,C,D]
            // replace slot 1 with C and append D.
            for (int i = 0; i < sortedTestList.Count; i++)
            {
                if (i < popup.Tests.Count)
                {
                    if (!popup.Tests[i].Id.Equals(sortedTestList[i].Id))
                    {
                        popup.Tests[i] = sortedTestList[i];
                    }
                }
                else
                {
                    popup.Tests.Add(sortedTestList[i]);
                }
            }
            for (int i = 0; i < popup.Tests.Count - sortedTestList.Count; i++)
            {
                popup.Tests.RemoveAt(sortedTestList.Count);
            }
        }

        /// <summary>
        /// Starts one free-threaded task per getter and returns a task that covers them all; zero
        /// getters give a completed task, and one getter gives its own task without a WhenAll
        /// wrapper.
        /// </summary>
        private Task CollectTestsAsync(Lifetime popupLifetime,
            IDictionary<RdDotCoverCoveringTestId, RdDotCoverCoveringTest> collectedTests,
            IDictionary<Guid, IUnitTestSession> sessions,
            IProperty<int> failedTestCount, IProperty<int> outdatedTestCount, params TestsGetter[] testsGetters)
        {
            // Result updates for tests not yet in the dictionary are ignored, since a collector
            // reads the current result when it inserts the test.
            UT.Events.Result.Updated.Subscribe(popupLifetime, args =>
            {
                RdDotCoverCoveringTestId id = new RdDotCoverCoveringTestId(args.Session.Id, args.Element.Id);
                lock (collectedTests)
                {
                    if (!collectedTests.TryGetValue(id, out RdDotCoverCoveringTest rdTest))
                    {
                        return;
                    }

                    bool previousStatusIsFailed = rdTest.Status.Value == RdUnitTestStatus.Failed;
                    bool previousOutdatedValue = rdTest.Outdated.Value;
                    RdExtension.UpdateTestResultInfo(rdTest, args.Result, myIconHost);
                    bool newStatusIsFailed = rdTest.Status.Value == RdUnitTestStatus.Failed;
                    bool newOutdatedValue = rdTest.Outdated.Value;
                    // Counters move by one only on a transition: a test going from Failed to
                    // Passed lowers failedTestCount by one, while a Passed to Passed update leaves
                    // it unchanged.
                    if (newStatusIsFailed != previousStatusIsFailed)
                    {
                        failedTestCount.Value += newStatusIsFailed ? 1 : -1;
                    }

                    if (newOutdatedValue != previousOutdatedValue)
                    {
                        outdatedTestCount.Value += newOutdatedValue ? 1 : -1;
                    }
                }
            });

            Task[] getTestsTasks = testsGetters.Select(getTestsFunc => myShellLocks.Tasks.StartNew(popupLifetime,
                Scheduling.FreeThreaded, () =>
                {
                    foreach ((IUnitTestElement element, IUnitTestSession session) in getTestsFunc())
                    {
                        // Stops the enumeration once the popup has been closed.
                        popupLifetime.ThrowIfNotAlive();
                        using (myShellLocks.UsingReadLock())
                        using (UT.ReadLock())
                        {
                            UnitTestResult testResult = myUnitTestResultManager.GetResult(element, session);
                            // Tests whose current result is Ignored are not collected; a listed
                            // test can still become ignored later through a result update, and the
                            // comparer then sorts it last.
                            if (testResult.Status.GetResultStatus() == UnitTestStatus.Ignored)
                            {
                                continue;
                            }

                            RdDotCoverCoveringTestId id =
                                new RdDotCoverCoveringTestId(session.Id, element.Id);
                            // This check is made without the lock to skip known ids early; it is
                            // repeated under the lock before the insert.
                            if (collectedTests.ContainsKey(id))
                            {
                                continue; // to reduce queue load
                            }

                            RichText presentation = session.ToPresentation(element);
                            // Remembers each session so its name can be shown and its idle state
                            // tracked after collection.
                            sessions[session.Id] = session;

                            RdDotCoverCoveringTest rdTest =
                                new RdDotCoverCoveringTest(id, presentation.ToModelRichText());
                            lock (collectedTests)
                            {
                                if (collectedTests.ContainsKey(id))
                                {
                                    continue;
                                }

                                // Counters are raised under the same lock as the insert, so the
                                // update handler's ±1 adjustments always apply to a test already
                                // counted.
                                rdTest.UpdateTestResultInfo(testResult, myIconHost);
                                if (rdTest.Status.Value == RdUnitTestStatus.Failed)
                                {
                                    ++failedTestCount.Value;
                                }

                                if (rdTest.Outdated.Value)
                                {
                                    ++outdatedTestCount.Value;
                                }

                                collectedTests.Add(id, rdTest);
                            }
                        }
                    }
                })).ToArray();

            switch (getTestsTasks.Length)
            {
                case 0: return Task.CompletedTask;
                case 1: return getTestsTasks[0];
                default: return Task.WhenAll(getTestsTasks);
            }
        }

        /// <summary>
        /// Non-ignored tests come first, then outdated ones, then the ordinal order of the
        /// flattened presentation text; for example, an outdated passed test sorts before a current
        /// failed one.
        /// </summary>
        private static int CompareRdTests(RdDotCoverCoveringTest left, RdDotCoverCoveringTest right)
        {
            bool leftStatusIsNotIgnored = left.Status.Value != RdUnitTestStatus.Ignored;
            bool rightStatusIsNotIgnored = right.Status.Value != RdUnitTestStatus.Ignored;
            if (leftStatusIsNotIgnored != rightStatusIsNotIgnored)
            {
                return leftStatusIsNotIgnored ? -1 : 1;
            }

            if (left.Outdated.Value != right.Outdated.Value)
            {
                return left.Outdated.Value ? -1 : 1;
            }

            return StringComparer.Ordinal.Compare(RichTextModelToString(left.Presentation),
                RichTextModelToString(right.Presentation));
        }

        /// <summary>
        /// Joins the text of every part, dropping formatting, to get a sort key.
        /// </summary>
        private static string RichTextModelToString(RichTextModel model)
        {
            StringBuilder builder = new StringBuilder();

            foreach (RichStringModel piece in model.Parts)
            {
                builder.Append(piece.Text);
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Copies a unit-test result onto a model test row.
    /// </summary>
    internal static class RdExtension
    {
        /// <summary>
        /// Called both on the first insert and on later result updates; the status message is the
        /// enum name of the result status, and the icon combines the status with the outdated flag.
        /// </summary>
        public static void UpdateTestResultInfo(this RdDotCoverCoveringTest rdTest, UnitTestResult testResult,
            IIconHost iconHost)
        {
            rdTest.Status.Value = testResult.Status.GetResultStatus().ToRd();
            rdTest.StatusMessage.Value = testResult.Status.GetResultStatus().ToString();
            rdTest.Icon.Value = iconHost.Transform(UnitTestIconManager.GetStateImage(
                testResult.Status, testResult.Outdated));
            rdTest.Outdated.Value = testResult.Outdated;
            rdTest.ShortMessage.Value = testResult.ShortMessage;
        }
    }
}
