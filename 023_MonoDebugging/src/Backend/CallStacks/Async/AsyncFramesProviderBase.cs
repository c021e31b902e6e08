/*
 * Builds extra logical frames for async callers. For each physical frame that runs a state
 * machine's MoveNext, it reads that state machine and follows task continuations to reach the
 * state machines awaiting it. Enumeration is lazy and checks cancellation at each step. Session
 * and FrameServices must be injected before GetAsyncFrames is enumerated.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Backend.CallStacks.Async
{
   public abstract class AsyncFramesProviderBase<TFrame, TValue> : IAsyncFramesProvider<TFrame>
      where TValue : class
   {
      [NotNull] private readonly ILogger myLogger;

      /// <summary>
      /// Maximum number of wrapper hops followed while unwrapping one continuation object; a longer
      /// chain is treated as having no state machine.
      /// </summary>
      const int AsyncChainDepthLimit = 100;

      protected AsyncFramesProviderBase([NotNull] ILogger logger)
      {
         myLogger = logger;
      }

      [Injected]
      [NotNull]
      public IDebuggerSessionInternal Session { get; protected internal set; }

      [Injected]
      [NotNull]
      public IStackFrameServicesFacade<TFrame> FrameServices { get; protected internal set; }

      [NotNull]
      public IEnumerable<AsyncStackFrame<TFrame>> GetAsyncFrames(
         [NotNull] IReadOnlyList<IStackFrame<TFrame>> physicalFrames,
         [NotNull] IReadOnlyList<IStackFrame<TFrame>> exceptionFrames,
         CancellationToken cancellationToken)
      {
         // Because this is an iterator, the empty check runs only when enumeration starts.
         if (physicalFrames.IsEmpty()) yield break;
         // One counter for the whole stack, so async frames from different MoveNext frames never
         // share an index.
         int asyncIndex = 0;
         foreach (var frame in physicalFrames)
         {
            cancellationToken.ThrowIfCancellationRequested();
            foreach(var asyncStateMachine  in CalculateStateMachines (frame))
            {
               cancellationToken.ThrowIfCancellationRequested();
               // Async frames are numbered after all physical frames: with 5 physical frames the
               // first async frame gets index 5 and the next gets 6.
               yield return new AsyncStackFrame<TFrame>(frame, physicalFrames.Count + asyncIndex++, asyncStateMachine, FrameServices);
            }
         }
      }

      [NotNull]
      private IEnumerable<AsyncStateMachineDecorator<TValue>> CalculateStateMachines([NotNull] IStackFrame<TFrame> frame)
      {
         if (!IsFrameMoveNextMethod(frame)) return EmptyArray<AsyncStateMachineDecorator<TValue>>.Instance;

         var asyncStateMachine = frame.RetrieveStateMachine<TFrame, TValue>(Session.EvaluationOptions, myLogger);
         return asyncStateMachine != null
            ? GetChainedStateMachines(asyncStateMachine)
            : EmptyArray<AsyncStateMachineDecorator<TValue>>.Instance;
      }

      protected abstract bool IsFrameMoveNextMethod(IStackFrame<TFrame> frame);

      [NotNull]
      private IEnumerable<AsyncStateMachineDecorator<TValue>> GetChainedStateMachines(
         [NotNull] AsyncStateMachineDecorator<TValue> asyncStateMachine)
      {
         // Add returns false for an id already seen, which ends the loop, so a cyclic continuation
         // graph cannot loop forever.
         var visitedStateMachines = new HashSet<long>();
         AsyncStateMachineDecorator<TValue> processingStateMachine = asyncStateMachine;
         // The starting state machine is marked visited but never yielded; only state machines
         // reached through continuations are returned.
         while (processingStateMachine != null && visitedStateMachines.Add(processingStateMachine.UniqueId))
         {
            try
            {
               // A null builder, task or continuation ends the sequence.
               var continuation = processingStateMachine.GetBuilder()?.GetTask()?.GetContinuationObject();
               if (continuation == null) yield break;

               processingStateMachine = GetStateMachineFromContinuationChain(continuation, AsyncChainDepthLimit);
            }
            catch (System.Exception ex)
            {
               // Expected evaluator or value failures end the chain silently; any other failure is
               // logged first.
               if (!(ex is EvaluatorException || ex is ValueException))
               {
                  myLogger.Error(ex, "Failed to get AsyncStateMachineHolder");
               }

               yield break;
            }

            // A continuation that leads to no state machine yields nothing here, and the null ends
            // the loop on the next check.
            if (processingStateMachine != null)
            {
               yield return processingStateMachine;
            }
         }
      }

      [CanBeNull]
      private AsyncStateMachineDecorator<TValue> GetStateMachineFromContinuationChain(
         [NotNull] IObjectValueRole<TValue> continuation,
         int depth)
      {
         // Each pass returns a state machine, stops at null, or steps one link inward; after depth
         // passes without a result, null is returned.
         for (int i = 1; i <= depth; i++)
         {
            if (continuation == null) break;
            if (continuation is AsyncStateMachineBoxDecorator<TValue> asyncStateMachineBox) return asyncStateMachineBox.GetStateMachine();
            if (continuation is MoveNextRunnerDecorator<TValue> moveNextRunner) return moveNextRunner.GetStateMachine();
            // Other object types map to null, which stops the walk. Example: a delegate whose
            // target is a MoveNextRunner takes two passes, the first stepping to the target and
            // the second returning its state machine.
            continuation = continuation is TaskDecorator<TValue> task ? task.GetContinuationObject()
               : continuation is IDelegateValueRole<TValue> del ? del.GetTarget(Session.EvaluationOptions)
               : continuation is AwaitTaskContinuationDecorator<TValue> awaitTaskContinuation ? awaitTaskContinuation.GetAction()
               : continuation is ContinuationWrapperDecorator<TValue> wrapper ? wrapper.GetContinuationAction()
               : (IObjectValueRole<TValue>)null;
         }

         return null;
      }
   }
}
