/*
 * Creates a one-dimensional array whose element type is a full ICorDebugType, so the elements can
 * be of a constructed generic type. It does this through ICorDebugEval2.NewParameterizedArray.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

public class CorNewParametrizedArrayCall : CorCall {
  private ICorDebugType myElemType;
  private readonly int mySize;

  public CorNewParametrizedArrayCall([NotNull] CorDebuggerSession session,
    ICorDebugType elemType,
    int size,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval)
    : base(session, thread, options, eval) {
    myElemType = elemType;
    mySize = size;
  }

  protected override void RuntimeInvoke() {
    // As in CorNewArrayCall, the size is cast to uint and used as the single dimension of a rank-1
    // array.
    var size = (uint) mySize;
    // The eval is queried for ICorDebugEval2 because only that interface has
    // NewParameterizedArray; a failing HRESULT is raised with the group-formatted size.
    _eval.QueryInterface<ICorDebugEval2>()
      .NewParameterizedArray(myElemType, 1, size, 0)
      .AssertSucceeded($"Could not create a new array of size {mySize:N0}.");
  }

  protected override string GetDescription() {
    // The element type name comes from its metadata, so myElemType has to be set for the
    // description to render.
    var elemTypeName = myElemType.GetMetadataType(Session).FullName;
    return $"NewParametrizedArray size: {mySize}, myElemType:{elemTypeName}";
  }
}
