using System;
using System.Threading;

namespace Mono.Debugging.Threading
{
  public interface IQueuedTasks
  {
    /// <summary>
    /// Both queue methods hand the action to the main thread; the two kinds can be pumped
    /// separately by passing a QueuedDebuggerTaskType.
    /// </summary>
    void QueueUserRequestToMainThread(string description, Action action);
    void QueueRuntimeEventToMainThread(string description, Action action);

    /// <summary>
    /// Should be called on the thread that processes Queue, typically it's thread that receives debugger events
    /// </summary>
    /// <param name="condition">Synchronously wait until the condition is true</param>
    /// <param name="timeout">Requested timeout</param>
    /// <returns>Whether waiting was completed due to timeout.</returns>
    /// <exception cref="ThreadStateException">If called on a thread other than the processing thread.</exception>
    bool Pump(Func<bool> condition, TimeSpan timeout, QueuedDebuggerTaskType type = QueuedDebuggerTaskType.All);

    /// <exception cref="ThreadStateException">If called on a thread other than the processing thread.</exception>
    void PumpWhilePossible(TimeSpan waitForNextEventFor, CancellationToken cancellationToken);

    /// <summary>
    /// Should be called on the thread that processes Queue, typically it's thread that receives debugger events
    /// </summary>
    /// <returns>Whether waiting was completed due to timeout.</returns>
    /// <exception cref="ThreadStateException">If called on a thread other than the processing thread.</exception>
    bool Pump(Func<bool> condition);

    /// <summary>
    /// Should be called on the thread that processes Queue, typically it's thread that receives debugger events
    /// </summary>
    /// <returns>True - if it has been empty from the very beginning; False - if has become empty as a result of process the events</returns>
    /// <exception cref="ThreadStateException">If called on a thread other than the processing thread.</exception>
    bool MakeRunTimeQueueEmpty();

    /// <exception cref="ThreadStateException">If called on a thread other than the processing thread.</exception>
    void AssertMainThread();

    /// <summary>
    /// Check this before calling AssertMainThread or the Pump methods, which throw on any other
    /// thread.
    /// </summary>
    bool IsMainThread();
    /// <summary>
    /// Runs the action inline when already on the main thread, otherwise queues it as the given
    /// type.
    /// </summary>
    void InvokeOrQueue(string description, Action action, QueuedDebuggerTaskType type);
  }
}
