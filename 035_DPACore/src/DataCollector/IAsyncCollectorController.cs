/*
 * Asynchronous controller for collector sessions. It creates process-only sessions or runtime
 * sessions bound to a lifetime, aborts collection for a target process, and reports its mode, its
 * availability and whether it has stopped. A runtime session receives its stream either as an
 * inter-process handle or as a raw handle value together with the pid that owns it.
 */
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.DataFlow;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector
{
    public interface IAsyncCollectorController
    {
        /// <summary>
        /// Creates session that do not collect events
        /// from runtimes
        /// </summary>
        Task CreateProcessSessionAsync(Lifetime lifetime,
            [NotNull] SafeFileHandle streamingFileHandle,
            IReadonlyProperty<CollectorSessionStopReason> stopReason);
        
        /// <summary>
        /// Creates session for collecting runtime events 
        /// </summary>
        Task CreateClrSessionAsync(Lifetime lifetime,
            IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason,
            CollectorParameters collectorParameters,
            int targetPid,
            InterProcessHandle streamingFileHandle,
            uint? debuggerWorkerPid = null);

        
        /// <summary>
        /// Creates session for collecting runtime events from
        /// EF Core enabled project 
        /// </summary>
        Task CreateClrSessionAsync(Lifetime lifetime,
            IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason,
            CollectorParameters collectorParameters,
            int targetPid,
            int handleOwnerPid,
            int handle,
            uint? debuggerWorkerPid);

        /// <summary>
        /// Takes the same owner-pid and handle pair as the raw-handle session overload, plus an
        /// error code and the collect flags.
        /// </summary>
        Task AbortCollectingAsync(int errorCode,
            int targetPid,
            int handleOwnerPid,
            int handle,
            CollectFlags flags);
        
        /// <summary>
        /// IsStopped is read-only here, while IsAvailable is exposed as a writable property.
        /// </summary>
        CollectorControllerMode Mode { get; }

        IProperty<bool> IsAvailable { get; }
        IReadonlyProperty<bool> IsStopped { get; }
    }
}
