/*
 * Tracks one monitoring session's control and CLR event streams and shows whether its CLR events
 * have finished. The session start and the stop reason are only logged, under a logger tagged with
 * the session id. When the CLR event source signals that events are finished, Finished becomes
 * true, and nothing shown sets it back.
 */
using DPA.Core.ControllerScope;
using DPA.Core.Session;
using DPA.Monitoring.Services.EventHandlers;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services;

public class NetSessionControlHandler
{
    /// <summary>
    /// Written only by the EventsFinished handler, and only ever to true.
    /// </summary>
    private readonly ViewableProperty<bool> myFinished = new();
    public IReadonlyProperty<bool> Finished => myFinished;

    public NetSessionControlHandler(MediatorSessionId sessionId, [UsedImplicitly] ProtocolSession session, IClrEvents clrEvents, IControlEvents controlEvents, Lifetime lifetime)
    {
        var logger = Logger.GetLogger<NetSessionControlHandler>().GetSublogger($"MonitoringSession_{sessionId}");

        logger.Verbose("NetSessionControlHandler");
        // Each of these subscriptions logs only the first notification it receives.
        controlEvents.SessionStarted.AdviseOnce(lifetime, sessionStarted => logger.Verbose($"SessionStarted received pid: {sessionStarted}"));
        controlEvents.StopReason.AdviseOnce(lifetime, reason => logger.Verbose($"StopReason reason: {reason}"));

        clrEvents.EventsFinished.Advise(lifetime, _ =>
        {
            logger.Verbose("EventsFinished received");
            myFinished.Value = true;
        });
    }
}
