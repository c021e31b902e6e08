/*
 * Measures how long ASP controller action methods take by passing each after-action event, with
 * its timestamp, into the shared duration accounting of AspDurationInspection. The constructor
 * fixes the issue type and wires the auto-disable settings, and the handler only unpacks the
 * event.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.Asp;

[UsedImplicitly]
public class AspControllerActionDurationInspection : AspDurationInspection
{
    /// <summary>
    /// The lambda passed to the base sets only this inspection's auto-disabled flag. The three
    /// auto-disable values are read once here, so later changes to those settings do not reach this
    /// instance.
    /// </summary>
    public AspControllerActionDurationInspection(Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId,
        [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold,
        [NotNull] ExecutingMap executingMap,
        [NotNull] ICallTree callTree,
        [NotNull] IAspAutoDisabledSettings aspAutoDisabledSettings, [NotNull] IShellLocks shellLocks) :
        base(lifetime, IssueType.AspControllerActionDuration, dataEventsProvider, sessionId,
            inspectingRelevanceThreshold, executingMap, callTree,
            () => { aspAutoDisabledSettings.SetIsAutoDisabledAspControllerActionDurationInspection(true); },
            aspAutoDisabledSettings.IsOnAutoDisableAspInspections.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsFrameSize.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsEventsPerFrameCount.Value, shellLocks)
    {
        dataEventsProvider.OnAfterControllerActionMethod.AdviseWithTimestamp(lifetime,
            OnAfterControllerActionMethod);
    }

    private void OnAfterControllerActionMethod(
        DataCollector.Dal.EventWithTimestamp<DataCollector.Dal.Asp.AfterControllerActionMethod>
            afterControllerActionMethod)
    {
        // The trace identifier is the key the base uses to find the matching start timestamp in
        // the ExecutingMap.
        OnAfter(
            afterControllerActionMethod.Event.TraceIdentifier,
            afterControllerActionMethod.Event.Mvid,
            afterControllerActionMethod.Event.Token,
            afterControllerActionMethod.Timestamp);
    }
}
