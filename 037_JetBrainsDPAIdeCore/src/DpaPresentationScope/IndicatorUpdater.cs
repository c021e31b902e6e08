/*
 * Drives the IDE's issue indicator. It joins the issue counts, the presenting processing state and
 * whether the collector host is running, then passes each combined value to
 * DpaHost.UpdateIndicator for as long as the lifetime lasts.
 */
using System;
using DPA.Core.DataCollector;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.DpaPresentationScope;

[UsedImplicitly]
public class IndicatorUpdater
{
    public IndicatorUpdater(
        IndicatorIssuesCount indicatorIssuesCount,
        PresentingProcessingStateProvider presentingProcessingStateProvider,
        DpaHost dpaHost,
        IPresentationCollectorHost presentationCollectorHost,
        [NotNull] ISettingsStore settingsStore,
        Lifetime lifetime)
    {
        
        // The three values are nested as pairs, which the subscription unpacks into three callback
        // arguments. The host flag is first turned into a data provider bound to the same
        // lifetime.
        indicatorIssuesCount.Count.Combine(presentingProcessingStateProvider.ProcessingState, presentationCollectorHost.HostIsRunning.ToDataProvider(lifetime),
            (counts, processingState, hostIsRunning) => Pair.Of(Pair.Of(counts, processingState), hostIsRunning)).Subscribe(lifetime,
            (issuesCount, state, etwHostIsRunning) =>
            {
                // The four counts are passed as separate numbers, all taken from the same
                // IssuesCounts snapshot.
                dpaHost.UpdateIndicator(
                    etwHostIsRunning,
                    state,
                    issuesCount.IssuesCount,
                    issuesCount.AllocationIssuesCount,
                    issuesCount.SqlIssuesCount,
                    issuesCount.AspIssuesCount,
                    0.5);
            });
    }
}
