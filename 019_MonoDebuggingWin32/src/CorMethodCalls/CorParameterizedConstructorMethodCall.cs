/*
 * Invokes a constructor of a possibly generic type in the debuggee, allocating the object and
 * running the constructor with the stored arguments via NewParameterizedObject.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

public class CorParameterizedConstructorMethodCall : CorParameterizedMethodCall {
  /// <summary>
  /// Method generic arguments are always empty here, so the inherited TypeArgs is exactly the
  /// type's generic arguments.
  /// </summary>
  public CorParameterizedConstructorMethodCall([NotNull] CorDebuggerSession session,
    ICorDebugFunction function,
    ICorDebugType[] typeArgs,
    [NotNull] ICorDebugValue[] args,
    [NotNull] IThread thread,
    IValueFetchOptions evaluationOptions,
    ICorDebugEval eval) : base(session, function, typeArgs, Array.Empty<ICorDebugType>(), args, thread, evaluationOptions, eval) { }

  protected override void RuntimeInvoke() {
    _eval.NewParameterizedObject(Function, TypeArgs, Args);
  }
}
