/*
 * Adapts the synchronous EventPipe collector controller to the asynchronous controller interface.
 * Each session and abort call is forwarded at once to the wrapped controller, which is built from
 * the constructor's lifetime, log directory and logs collector. The returned task is already
 * complete, so the work is done before the caller awaits, and any exception escapes the call
 * itself rather than the task. Ending the constructor's lifetime marks the controller unavailable
 * and stopped.
 */
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using DPA.Core.Util;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector.EventPipe;

public class AsyncEventPipeCollectorController : IAsyncCollectorController
{
  /// <summary>
  /// Created with the constructor's lifetime, the same one whose termination flips the availability
  /// and stopped flags.
  /// </summary>
  private readonly EventPipeCollectorController myEventPipeCollectorController;

  /// <summary>
  /// Starts true and is set to false here only when the constructor's lifetime ends.
  /// </summary>
  public IProperty<bool> IsAvailable { get; } = new Property<bool>("EventPipeCollectorController.IsAvailable", true);

  /// <summary>
  /// Backs IsStopped and stays false until the constructor's lifetime terminates.
  /// </summary>
  private readonly ViewableProperty<bool> myIsStopped = new ViewableProperty<bool>(false);

  public AsyncEventPipeCollectorController(Lifetime lifetime, FileSystemPath logDir,
    ILogsCollector? logsCollector = null)
  {
    myEventPipeCollectorController = new EventPipeCollectorController(lifetime, logDir, logsCollector);
    lifetime.OnTermination(() =>
    {
      IsAvailable.SetValue(false);
      myIsStopped.Value = true;
    });
  }

  public Task CreateProcessSessionAsync(Lifetime lifetime, SafeFileHandle streamingFileHandle,
    IReadonlyProperty<CollectorSessionStopReason> stopReason)
  {
    myEventPipeCollectorController.CreateProcessSession(lifetime, streamingFileHandle, stopReason);
    return Task.CompletedTask;
  }

  public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
    IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
    int targetPid,
    InterProcessHandle streamingFileHandle, uint? debuggerWorkerPid)
  {
    myEventPipeCollectorController.CreateClrSession(lifetime, processTerminating, stopReason, collectorParameters, targetPid,
      streamingFileHandle, debuggerWorkerPid);
    return Task.CompletedTask;
  }

  /// <summary>
  /// This overload passes the streaming file as an owning process id plus a raw handle value
  /// instead of an InterProcessHandle, and is forwarded the same way.
  /// </summary>
  public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
    IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
    int targetPid,
    int handleOwnerPid, int handle, uint? debuggerWorkerPid)
  {
    myEventPipeCollectorController.CreateClrSession(lifetime, processTerminating, stopReason, collectorParameters, targetPid,
      handleOwnerPid, handle, debuggerWorkerPid);
    return Task.CompletedTask;
  }

  public Task AbortCollectingAsync(int errorCode, int targetPid, int handleOwnerPid,
    int handle, CollectFlags flags)
  {
    myEventPipeCollectorController.AbortCollecting(errorCode, targetPid, handleOwnerPid,
      handle, flags);
    return Task.CompletedTask;
  }

  public CollectorControllerMode Mode => CollectorControllerMode.EventPipe;

  public IReadonlyProperty<bool> IsStopped => myIsStopped;
}
