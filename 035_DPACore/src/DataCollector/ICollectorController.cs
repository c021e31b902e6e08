using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.DataFlow;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector
{
    /// <summary>
    /// The synchronous counterpart of the asynchronous controller: the same session-creation and
    /// abort calls return void, and it has no stopped state. Neither CreateClrSession overload
    /// gives debuggerWorkerPid a default, so every caller passes it, possibly as null.
    /// </summary>
    public interface ICollectorController
    {
        /// <summary>
        /// Creates session that do not collect events
        /// from runtimes
        /// </summary>
        void CreateProcessSession(Lifetime lifetime,
            [NotNull] SafeFileHandle streamingFileHandle,
            IReadonlyProperty<CollectorSessionStopReason> stopReason);
        
        /// <summary>
        /// Creates session for collecting runtime events 
        /// </summary>
        void CreateClrSession(Lifetime lifetime,
            IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason,
            CollectorParameters collectorParameters,
            int targetPid,
            InterProcessHandle streamingFileHandle,
            uint? debuggerWorkerPid);

        
        /// <summary>
        /// Creates session for collecting runtime events from
        /// EF Core enabled project 
        /// </summary>
        void CreateClrSession(Lifetime lifetime,
            IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason,
            CollectorParameters collectorParameters,
            int targetPid,
            int handleOwnerPid,
            int handle,
            uint? debuggerWorkerPid);

        /// <summary>
        /// Identifies the target by its pid plus the owner pid and raw handle value, and passes
        /// along the error code and collect flags.
        /// </summary>
        void AbortCollecting(int errorCode,
            int targetPid,
            int handleOwnerPid,
            int handle,
            CollectFlags flags);
        
        /// <summary>
        /// Collector log gathering is offered only here, not on the asynchronous controller.
        /// </summary>
        void CollectCollectorLogs();
        
        CollectorControllerMode Mode { get; }
        IProperty<bool> IsAvailable { get; }
    }
}
