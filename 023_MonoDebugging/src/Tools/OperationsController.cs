/*
 * Tracks nested lifetimes for debugger operations so that work can be cancelled as a group. A root
 * lifetime sits at the bottom of a stack of pause contexts. CreateLifetime nests a new lifetime
 * under the top context, or under the root for other policies. TerminateCurrentContext ends either
 * the top context or the root. It then asks the global cancellables to cancel on the main thread.
 */
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Special;
using Mono.Debugging.Autofac;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Tools
{
  [DebuggerSessionComponent(null)]
  internal class OperationsController : IOperationsController
  {
    protected ILogger Logger { get; }
    public OperationsController(ILogger logger, IGlobalCancellable globalCancellables, IQueuedTasks queuedTasks) {
      myGlobalCancellables = globalCancellables;
      myQueuedTasks = queuedTasks;
      Logger = logger;
    }


    /// <summary>
    /// Only this constructor builds the stack and the root lifetime; the root is also the first
    /// stack entry.
    /// </summary>
    public OperationsController(Lifetime lifetime, ILogger logger, IGlobalCancellable globalCancellables, IQueuedTasks queuedTasks) : this(logger, globalCancellables, queuedTasks) {
      myPauseLifetimes = new Stack<LifetimeDefinition>();
      myRootLifetimeDef = lifetime.CreateNested().With(t => {
        t.Id = "Root Operations Lifetime";
      });
      myPauseLifetimes.Push(myRootLifetimeDef);
    }
    
    public void PushNewContext(Lifetime lifetime) {
      // The name uses the stack size before the push, so the first context pushed over the root is
      // Context#1. The entry is removed when the given lifetime terminates.
      myPauseLifetimes.Push(CreateLifetime($"Context#{myPauseLifetimes.Count}"));
      lifetime.OnTermination(() => myPauseLifetimes.Pop());
    }
    
    public LifetimeDefinition CreateLifetime(string description, CancellationPolicy policy = CancellationPolicy.OnSessionContinue) {
      // Only OnSessionContinue nests under the current top context, so it ends when that pause
      // ends. Any other policy nests directly under the root.
      var nested = policy != CancellationPolicy.OnSessionContinue
        ? myRootLifetimeDef.Lifetime.CreateNested()
        : myPauseLifetimes.Peek().Lifetime.CreateNested();
      nested.Id = description;
      return nested;
    }

    public void TerminateCurrentContext(CancellationPolicy policy = CancellationPolicy.OnSessionContinue) {
      switch (policy) {
        case CancellationPolicy.OnSessionContinue:
          // The count check means the root is never terminated by a continue. Terminating the top
          // context also ends every lifetime created from it, but the entry itself stays on the
          // stack.
          if (myPauseLifetimes.Count > 1) {
            Logger.Trace($"Cancel operations due to continuation, terminating current pause lifetime");
            myPauseLifetimes.Peek().Terminate();
          }
          break;
        case CancellationPolicy.OnDebuggerExit:
          Logger.Trace($"Cancel operations due to debugger stop, terminating all lifetimes");
          myRootLifetimeDef.Terminate();
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(policy), policy, null);
      }
      // The argument is true only for debugger exit. The call runs at once on the main thread and
      // is otherwise queued as a runtime event.
      myQueuedTasks.InvokeOrQueue("IGlobalCancellable.Cancel", () => myGlobalCancellables.Cancel(policy == CancellationPolicy.OnDebuggerExit), QueuedDebuggerTaskType.RuntimeEvent);
    }

    public void CancelEvaluations() {
      myQueuedTasks.InvokeOrQueue("OperationsController.CancelEvaluations", myGlobalCancellables.CancelEvaluations, QueuedDebuggerTaskType.RuntimeEvent);
    }

    private readonly Stack<LifetimeDefinition> myPauseLifetimes;
    private readonly LifetimeDefinition myRootLifetimeDef;
    
    private readonly IGlobalCancellable myGlobalCancellables;
    private readonly IQueuedTasks myQueuedTasks;
  }
}
