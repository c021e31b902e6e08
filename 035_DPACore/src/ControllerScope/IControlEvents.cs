/*
 * Exposes a session's control state as two non-null read-only properties: the session-start
 * information and the reason the collector session stopped.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.ControllerScope
{
    public interface IControlEvents
    {
        [NotNull] IReadonlyProperty<SessionStarted> SessionStarted { get; }

        [NotNull] IReadonlyProperty<CollectorSessionStopReason> StopReason { get; }
    }
}
