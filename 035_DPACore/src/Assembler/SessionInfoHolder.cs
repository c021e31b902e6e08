using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace DPA.Core.Assembler
{
    /// <summary>
    /// Outcome of trying to start a monitoring session; only Successful means monitoring began.
    /// </summary>
    public enum SessionStartStatus
    {
        Successful,
        ProcessFiltered,
        NoEtwHost,
        Cancelled,

        /// <summary>
        /// Returned for native projects or if CLR for the process is already initialized by rider
        /// </summary>
        UnderDpa,

        /// <summary>
        /// Returned for native projects or if CLR for the process was initialized beforehand without
        /// rider knowledge.
        /// </summary>
        NothingToMonitor,

        UnknownError,
        AppIsntAlive,
        CommunicationError,
        AppIsBusy,
        InvalidDpaVersion
    }

    public struct StartedSessionInfo
    {
        public SessionId SessionId;
        /// <summary>
        /// Nullable because a session may start without an inter-process handle.
        /// </summary>
        public InterProcessHandle? Handle;
        /// <summary>
        /// May be null, so callers must check it before using it as an event name.
        /// </summary>
        [CanBeNull] public string DetachEventName;
        public CollectorSessionArgs CollectorSessionArgs;
        public int StatisticsActivityId;
    }
}
