using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.CallStacks
{
  public static class IStackFrameEx
  {
    /// <summary>The application domain the frame runs in, as its runtime frame reports it.</summary>
    public static ulong GetAppDomainId(this IStackFrame frame) => ((IStackFrameInternal) frame).PhysicalAdapter.AppDomainId;

    public static IThread GetThread(this IStackFrame frame) => frame.CallStack.Thread;

    /// <summary>Evaluates with the session's evaluation options.</summary>
    public static Values.IValue EvaluateExpression(this IStackFrame frame, string expression) =>
      frame.EvaluateExpression(expression, frame.DebuggerSession.EvaluationOptions);
  }
}
