/*
 * Measures how long ASP handler methods take by forwarding each after-handler event, with its
 * timestamp, to AspDurationInspection.OnAfter. The constructor fixes the handler issue type and
 * the handler-specific auto-disable flag.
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
public class AspHandlerDurationInspection : AspDurationInspection
{
    /// <summary>
    /// Only the handler auto-disabled flag is set by the lambda. The frame size, the
    /// events-per-frame limit and the on/off switch are read once here and are not followed
    /// afterwards.
    /// </summary>
    public AspHandlerDurationInspection(Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId,
        [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold,
        [NotNull] ExecutingMap executingMap,
        [NotNull] ICallTree callTree,
        [NotNull] IAspAutoDisabledSettings aspAutoDisabledSettings, [NotNull] IShellLocks shellLocks) :
        base(lifetime, IssueType.AspHandlerDuration, dataEventsProvider, sessionId,
            inspectingRelevanceThreshold, executingMap, callTree,
            () => { aspAutoDisabledSettings.SetIsAutoDisabledAspHandlerDurationInspection(true); },
            aspAutoDisabledSettings.IsOnAutoDisableAspInspections.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsFrameSize.Value,
            aspAutoDisabledSettings.AutoDisableAspInspectionsEventsPerFrameCount.Value, shellLocks)
    {
        dataEventsProvider.OnAfterHandlerMethod.AdviseWithTimestamp(lifetime, OnAfterHandlerMethod);
    }

    private void OnAfterHandlerMethod(
        DataCollector.Dal.EventWithTimestamp<DataCollector.Dal.Asp.AfterHandlerMethod>
            afterHandlerMethod)
    {
        // The trace identifier pairs this end event with its start timestamp in the ExecutingMap.
        OnAfter(
            afterHandlerMethod.Event.TraceIdentifier,
            afterHandlerMethod.Event.Mvid,
            afterHandlerMethod.Event.Token,
            afterHandlerMethod.Timestamp);
    }
}
