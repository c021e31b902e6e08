/*
 * Common base for frame wrappers. It holds the raw frame and the debug kind, and forwards function
 * lookups to the raw frame. It wraps caller and callee frames through ToCorFrame with the same
 * kind, so a walk up or down the stack keeps producing ICorFrame objects. Subclasses supply the
 * frame type and may refine equality.
 */
using JetBrains.Annotations;
using JetBrains.UI.Interop;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Client.DebuggerOptions;


namespace Mono.Debugging.Win32.Frames
{
  internal abstract class CorFrameBase : ICorFrame
  {
    private readonly DebugKind myKind;
    private readonly ICorDebugFrame myFrame;

    protected CorFrameBase(DebugKind kind, ICorDebugFrame frame)
    {
      myKind = kind;
      myFrame = frame;
    }

    public ICorDebugFunction GetFunctionSafe() => myFrame.GetFunctionSafe();

    /// <summary>
    /// The success flag of TryGetFunctionToken is discarded, so the caller gets whatever value the
    /// call left in the out parameter.
    /// </summary>
    public uint GetFunctionTokenSafe()
    {
      myFrame.TryGetFunctionToken(out var token);
      return token;
    }

    public ICorDebugFunction GetFunction() => myFrame.GetFunction();

    
    public ICorDebugFrame GetCorDebugFrame() => myFrame;

    public bool IsJustMyCodeFrame()
    {
      // With the MyCode kind every frame counts as user code and no COM call is made. Otherwise
      // the function's JMC status decides, and a nonzero status means user code.
      if (myKind == DebugKind.MyCode)
        return true;
      
      int isJmMode;
      myFrame.GetFunction().QueryInterface<ICorDebugFunction2>().GetJMCStatus(out isJmMode).AssertSucceeded("Could not get frame JMC property.");
      return isJmMode != 0;
    }

    [System.Obsolete("GetCallee could return false null result")]
    public ICorFrame GetCalleeSafe()
    {
      ICorDebugFrame corDebugFrame = myFrame.GetCalleeSafe();
      if (corDebugFrame == null)
        return null;
      return corDebugFrame.ToCorFrame(myKind);
    }

    public ICorFrame GetCallerSafe()
    {
      // A missing caller gives null rather than a wrapper. A caller that is present is wrapped
      // with this frame's kind.
      var corDebugFrame = myFrame.GetCallerSafe();
      return corDebugFrame?.ToCorFrame(myKind);
    }

    public bool IsExceptionTrace => false;

    public abstract ICorDebugFrameEx.CorFrameType GetFrameType();

    /// <summary>
    /// Compares runtime types only, so any two frames of the same class match. CorIlFrame overrides
    /// this to also compare the wrapped frame. A null other gives false, because the type of this
    /// is never null.
    /// </summary>
    public virtual bool Equals(ICorFrame other)
    {
      return GetType() == other?.GetType();
    }
  }
}
