/*
 * Abstract base for evaluator calls that invoke a debuggee function. It holds the target
 * ICorDebugFunction, its argument values, and the type-level and method-level generic arguments;
 * subclasses perform the actual invocation. Method metadata is resolved through CorMetadataUtil on
 * first use and then reused, both for the disabled-method info and by subclasses. Static helpers
 * turn ICorDebugType arrays into display names and wrap them into a generic suffix. Calls that are
 * not method calls, such as the no-constructor object creation, use these helpers too.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Reader.API;
using JetBrains.StringEx;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Client.DisabledToInvokeMethods;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Win32.CorMethodCalls;

public abstract class CorMethodCall : CorCall, IInterpretableCall, IDisableableMethodCall {
  public const string UnknownTypeName = "[Unknown type]";
  protected const string UnknownMethodName = "[Unknown method]";

  private DisabledToInvokeMethodInfo? myDisabledMethodInfo;

  /// <summary>
  /// Argument values are passed to the debuggee in this order when a subclass invokes the function.
  /// </summary>
  public ICorDebugValue[] Args { get; }
  
  // type args + method args
  protected ICorDebugType[] TypeArgs => TypeGenericArgs.Concat(MethodGenericArgs).ToArray();

  public ICorDebugFunction Function { get; }
  public ICorDebugType[] TypeGenericArgs { get; }
  public ICorDebugType[] MethodGenericArgs { get; }

  /// <summary>
  /// The metadata lookup runs on the first read of Value only, so constructing a call never touches
  /// metadata.
  /// </summary>
  protected Lazy<MethodSpecification> LazyMethodSpecification { get; }
  private CorDebuggerSession Session => base.Session;

  protected CorMethodCall([NotNull] CorDebuggerSession corDebuggerSession,
    [NotNull] ICorDebugFunction corDebugFunction,
    ICorDebugType[] typeGenericArgs,
    ICorDebugType[] methodGenericArgs,
    [NotNull] ICorDebugValue[] args,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval)
    : base(corDebuggerSession, thread, options, eval) {
    Args = args;
    Function = corDebugFunction;
    TypeGenericArgs = typeGenericArgs;
    MethodGenericArgs = methodGenericArgs;
    LazyMethodSpecification = new Lazy<MethodSpecification>(
      () => CorMetadataUtil.GetMethodInfo(Function, Session)
    );
  }

  protected IEnumerable<string> GetTypeNames(ICorDebugType[] type) => GetTypeNames(Session, type);

  public static IEnumerable<string> GetTypeNames(CorDebuggerSession session, ICorDebugType[] types) {
    // A null entry becomes UnknownTypeName instead of failing, so a partly resolved array still
    // renders, e.g. [Int32, null] gives "Int32", "[Unknown type]".
    return types.Select(t => t != null ? session.GetTypeName(t) : UnknownTypeName);
  }

  protected IEnumerable<string> GetValueTypeNames([NotNull] ICorDebugValue[] values) {
    // Each name comes from the value's exact runtime type, not from its declared type; null values
    // render as UnknownTypeName.
    return values.Select(val => val != null ? Session.GetTypeName(val.GetExactType()) : UnknownTypeName);
  }

  public static string FormatGenerics([NotNull] IEnumerable<string> typeNames) {
    var agg = typeNames.AggregateString(", ");
    // An empty sequence gives "" so non-generic names get no brackets; otherwise names are joined
    // with ", " and wrapped, e.g. ["Int32", "String"] gives "<Int32, String>".
    return agg.IsNullOrEmpty() ? "" : "<{0}>".FormatEx(agg);
  }

  public DisabledToInvokeMethodInfo GetMethodInfo() {
    // Built once and cached in myDisabledMethodInfo; the first call forces the lazy metadata
    // lookup and converts the method, with its owner type, to the lite form.
    return myDisabledMethodInfo ??= new(LazyMethodSpecification.Value.Method.ToLite(LazyMethodSpecification.Value.OwnerType));
  }
}
