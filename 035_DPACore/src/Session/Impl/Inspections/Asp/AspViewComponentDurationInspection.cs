/*
 * Measures how long ASP view components take by forwarding each after-view-component event, with
 * its timestamp, to AspDurationInspection.OnAfter. The constructor fixes the view component issue
 * type and its own auto-disable flag.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.Asp;

[UsedImplicitly]
public class AspViewComponentDurationInspection : AspDurationInspection
{
    /// <summary>
    /// The lambda sets only the view component auto-disabled flag. The three auto-disable settings
    /// are read once here, so later changes do not affect this instance.
    /// </summary>
    public AspViewComponentDurationInspection(Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId,
        [NotNull] DPA.Core.Processing.IInspectingRelevanceThreshold inspectingRelevanceThreshold,
        [NotNull] ExecutingMap executingMap,
        [NotNull] DPA.Core.Session.Metadata.ICallTree callTree,
        [NotNull] IAspAutoDisabledSettings aspAutoDisabledSettings, [NotNull] IShellLocks shellLocks) :
        base(lifetime, IssueType.AspViewComponentDuration, dataEventsProvider, sessionId,
            inspectingRelevanceThreshold, executingMap, callTree,
            () => { aspAutoDisabledSettings.SetIsAutoDisabledAspViewComponentDurationInspection(true); },
            aspAutoDisabledSettings.IsOnAutoDisableAspInspections.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsFrameSize.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsEventsPerFrameCount.Value, shellLocks)
    {
        dataEventsProvider.OnAfterViewComponent.AdviseWithTimestamp(lifetime, OnAfterViewComponent);
    }

    private void OnAfterViewComponent(
        DataCollector.Dal.EventWithTimestamp<DataCollector.Dal.Asp.AfterViewComponent>
            afterViewComponent)
    {
        // The trace identifier pairs this end event with its start timestamp in the ExecutingMap.
        OnAfter(
            afterViewComponent.Event.TraceIdentifier,
            afterViewComponent.Event.Mvid,
            afterViewComponent.Event.Token,
            afterViewComponent.Timestamp);
    }
}
