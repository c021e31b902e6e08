using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

/// <summary>Runs a type's static constructor: no instance, no arguments and no generic arguments of its own.</summary>
public class CorStaticConstructorCall : CorParameterizedMethodCall {
  public CorStaticConstructorCall([NotNull] CorDebuggerSession session,
    [NotNull] ICorDebugFunction constructor,
    ICorDebugType[] typeArgs,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval)
    : base(session, constructor, typeArgs, Array.Empty<ICorDebugType>(), Array.Empty<ICorDebugValue>(), thread, options, eval) { }
}
