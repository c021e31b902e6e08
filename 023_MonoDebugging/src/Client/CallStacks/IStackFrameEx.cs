using System.Linq;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.CallStacks
{
  public static class IStackFrameEx
  {
    /// <summary>The application domain the frame runs in, as its runtime frame reports it.</summary>
    public static ulong GetAppDomainId(this IStackFrame frame) => ((IStackFrameInternal) frame).PhysicalAdapter.AppDomainId;

    public static IStackFrameInternal ToInternal(this IStackFrame frame) => (IStackFrameInternal) frame;

    public static IThread GetThread(this IStackFrame frame) => frame.CallStack.Thread;

    /// <summary>Evaluates with the session's evaluation options.</summary>
    public static Values.IValue EvaluateExpression(this IStackFrame frame, string expression) =>
      frame.EvaluateExpression(expression, frame.DebuggerSession.EvaluationOptions);
  
    /// <summary>The frame's pinned locals as "name = value" beside the frame; null when its method has none pinned.</summary>
    public static string GetFrameExtraPresentation<TValue>(this IStackFrame frame, PrioritizedMembersManager manager,
      IValueServicesFacade<TValue> valueServices) where TValue : class
    {
      var method = ((IStackFrameInternal) frame).PhysicalAdapter.Method;
      if (manager == null || method == null || !manager.FrameHasPinnedItems(method)) return null;
      var options = frame.DebuggerSession.EvaluationOptions;
      return string.Join(", ", frame.GetLocalVariables2(options).Where(local => manager.IsLocalPinned(method, local.SimpleName))
        .Select(local => local.SimpleName + " = " + string.Concat(local.GetValuePresentation(options).Value.Select(part => part.Value))));
    }
  }
}
