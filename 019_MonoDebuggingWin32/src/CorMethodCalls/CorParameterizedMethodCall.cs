using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Utils.CodeTextWriter;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

/// <summary>
/// Calls a debuggee function with its type's and its own generic arguments; the first of <see cref="CorMethodCall.Args"/>
/// is the instance for an instance method.
/// </summary>
public class CorParameterizedMethodCall : CorMethodCall {
  public CorParameterizedMethodCall([NotNull] CorDebuggerSession session,
    [NotNull] ICorDebugFunction function,
    ICorDebugType[] typeGenericArgs,
    ICorDebugType[] methodGenericArgs,
    [NotNull] ICorDebugValue[] args,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval)
    : base(session, function, typeGenericArgs, methodGenericArgs, args, thread, options, eval) { }

  protected override void RuntimeInvoke() {
    _eval.CallParameterizedFunction(Function, TypeArgs, Args)
      .AssertSucceeded($"Could not call {GetDescription()}.");
  }

  /// <summary>For example "System.String.Concat&lt;&gt;(System.String, System.String)".</summary>
  protected override string GetDescription() {
    var spec = LazyMethodSpecification.Value;
    var owner = spec == null ? UnknownTypeName : spec.OwnerType.FormatTypeNameClrStyle();
    var name = spec == null ? UnknownMethodName : spec.Method.Name;
    return $"{owner}{FormatGenerics(GetTypeNames(TypeGenericArgs))}.{name}{FormatGenerics(GetTypeNames(MethodGenericArgs))}" +
           $"({string.Join(", ", GetValueTypeNames(Args))})";
  }
}
