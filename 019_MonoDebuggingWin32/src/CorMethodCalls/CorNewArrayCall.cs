/*
 * Creates a one-dimensional array in the debuggee through ICorDebugEval.NewArray, given a
 * primitive element type, an optional element class and a length. The description renders these
 * three values for diagnostics.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

public class CorNewArrayCall : CorCall {
  private CorElementType myElemType;
  [CanBeNull] private ICorDebugClass myCorElemClass;
  private int mySize;

  public CorNewArrayCall([NotNull] CorDebuggerSession corDebuggerSession,
    CorElementType elemType,
    [CanBeNull] ICorDebugClass corElemClass,
    int size,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval) : base(corDebuggerSession, thread, options, eval) {
    myElemType = elemType;
    myCorElemClass = corElemClass;
    mySize = size;
  }

  protected override void RuntimeInvoke() {
    // The signed size is cast to uint for the API, so a negative mySize would turn into a large
    // unsigned length.
    var length = (uint) mySize;
    // Rank 1 with the single length makes a vector; a failing HRESULT is raised with the size
    // group-formatted, e.g. 10000 shows as "10,000" in an English culture.
    _eval.QueryInterface<ICorDebugEval>()
      .NewArray(myElemType, myCorElemClass, 1, length, 0)
      .AssertSucceeded($"Could not create a new array of size {mySize:N0}.");
  }

  protected override string GetDescription() {
    // Without an element class the description shows "null" instead of failing.
    var elemTypeName = myCorElemClass?.GetMetadataType(Session).FullName ?? "null";
    return $"NewArray size: {mySize}, myCorElemClass: {elemTypeName}, elemType: {myElemType}";
  }
}
