/*
 * Finds the async state machine behind a physical frame. It casts the frame's adapter to the typed
 * one, reads the frame's this value and wraps it as a state machine decorator. Expected evaluation
 * failures become a null result.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Evaluation;
namespace Mono.Debugging.Backend.CallStacks.Async
{
  public static class AsyncFrameEx
  {
    [CanBeNull]
    public static AsyncStateMachineDecorator<TValue> RetrieveStateMachine<TFrame, TValue>([NotNull] this IStackFrame<TFrame> frame, [NotNull] IEvaluationOptions evaluationOptions, [NotNull] ILogger logger)
      where TValue : class
    {
      try
      {
        return frame.PhysicalAdapter.CastTo<IFramePhysicalAdapter<TValue>>().GetThis()?.AsStateMachineSafe(evaluationOptions);
      }
      catch (System.Exception ex)
      {
        // Evaluator and value exceptions are expected when the target cannot be read, so only
        // other failures are logged; every failure returns null.
        if (!(ex is EvaluatorException || ex is ValueException))
        {
          logger.Error(ex, "Failed to get AsyncStateMachineHolder");
        }

        return null;
      }
    }
  }
}
