/*
 * Creates a string in the debuggee from a managed string, using ICorDebugEval2 when the eval
 * exposes it and the basic eval otherwise.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls;

public class CorNewStringCall : CorCall {
  private readonly string myString;

  public CorNewStringCall([NotNull] CorDebuggerSession corDebuggerSession,
    string @string,
    [NotNull] IThread thread,
    IValueFetchOptions options,
    ICorDebugEval eval)
    : base(corDebuggerSession, thread, options, eval) {
    myString = @string;
  }

  protected override void RuntimeInvoke() {
    // QI yields null when the interface is not available, which selects the fallback branch below.
    ICorDebugEval2? eval2 = _eval.QI<ICorDebugEval2>();
    if (eval2 != null) {
      // The length is passed explicitly in UTF-16 code units, as string.Length counts them, e.g.
      // "a\0b" gives 3. The basic NewString path takes no length.
      eval2.NewStringWithLength(myString, (uint) myString.Length)
        .AssertSucceeded("eval.NewString(((ushort*)pch), uint iLength)");
    }
    else {
      _eval.NewString(myString)
        .AssertSucceeded("eval.NewString(((ushort*)pch))");
    }
  }

  protected override string GetDescription() {
    return $"NewString {myString}";
  }
}
