/*
 * Allocates an instance of a possibly generic class in the debuggee through
 * NewParameterizedObjectNoConstructor, so no constructor code runs. The description reuses
 * CorMethodCall's static helpers to render the type and its generic arguments in a
 * constructor-like signature.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

public class CorNewObjectNoConstructorCall : CorCall {
  private readonly ICorDebugClass myClassWithDefaultCtor;
  private readonly ICorDebugType[] myTypeArgs;

  public CorNewObjectNoConstructorCall([NotNull] CorDebuggerSession corDebuggerSession,
    ICorDebugClass classWithDefaultCtor,
    ICorDebugType[] typeArgs,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval) : base(corDebuggerSession, thread, options, eval) {
    myClassWithDefaultCtor = classWithDefaultCtor;
    myTypeArgs = typeArgs;
  }

  protected override void RuntimeInvoke() {
    _eval.NewParameterizedObjectNoConstructor(myClassWithDefaultCtor, myTypeArgs);
  }

  /// <summary>
  /// Recomputed from GetDescription on every read, so metadata is queried each time.
  /// </summary>
  public override string Description => GetDescription();

  protected override string GetDescription() {
    var typeNames = CorMethodCall.GetTypeNames(Session, myTypeArgs);
    // For example, a type named "Foo" with one type argument named "Int32" gives "default
    // constructor Foo<Int32>::.ctor()"; with no type arguments the brackets are omitted.
    var typeName = myClassWithDefaultCtor.GetMetadataType(Session, myTypeArgs).FullName;
    // Can be of a type from Mono, which doesn't have Assembly metadata, so we cannot use imports for corLib
    return $"default constructor {typeName}{CorMethodCall.FormatGenerics(typeNames)}::.ctor()";
  }
}
