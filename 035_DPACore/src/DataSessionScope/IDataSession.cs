/*
 * One data-collection session. It exposes identifiers, runtime events, control state, streaming
 * storage, metadata, a call tree and statistics, along with calls to start the session and to
 * abort processing with a stop reason.
 */
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.Session;
using DPA.Core.Session.Metadata;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;

namespace DPA.Core.DataSessionScope
{
    public interface IDataSession
    {
        // --- Properties
        MediatorSessionId MediatorSessionId { get; }

        IClrEvents ClrEvents { get; }

        IControlEvents ControlEvents { get; }

        /// <summary>
        /// Exposes the concrete ControlEvents type alongside the read-only IControlEvents view
        /// above.
        /// </summary>
        ControlEvents ControlEventsController { get; }

        IReadonlyProperty<bool> RundownFinished { get; }

        // becomes false if StartSession throws an exception
        IReadonlyProperty<bool> SessionFinished { get; }

        IStreamingStorage StreamingStorage { get; }

        ISessionMetadata SessionMetadata { get; }

        ICallTree CallTree { get; }
        ISessionStatistics SessionStatistics { get; }

        // --- Methods

        void StartSession();

        /// <summary>
        /// Despite its Async suffix, this method returns void, so callers cannot await its
        /// completion.
        /// </summary>
        void AbortProcessingAsync(CollectorSessionStopReason errorCode);

        BeatyBit.Armature.Core.Builder Builder { get; }
    }
}
