/*
 * Wrapper for an IL stack frame. It reads locals and arguments by index, reports the instruction
 * pointer with its mapping result, and counts locals and arguments through the COM enumerators.
 * Equality and hashing are based on the wrapped ICorDebugILFrame, so two wrappers around the same
 * COM frame compare equal and hash alike.
 */
using JetBrains.Annotations;
using JetBrains.Interop.WinApi;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Win32.Frames
{
  internal class CorIlFrame : CorFrameBase, ICorIlFrame
  {
    private readonly ICorDebugILFrame myILFrame;

    public CorIlFrame(DebugKind kind, [NotNull] ICorDebugILFrame ilFrame) : base(kind, ilFrame)
    {
      myILFrame = ilFrame;
    }

    public ICorValue GetLocalVariable(int index)
    {
      // A failed HRESULT becomes a local-variable read error carrying the full HRESULT message,
      // instead of a null value being returned.
      var hr = myILFrame.GetLocalVariable(index, out var localValue);

      if (HResultHelpers.FAILED(hr))
        throw ValueErrors.LocalVariableReadError(HResultHelpers.GetFullMessageForHr((HResults) hr));

      return SimpleCorValue.Create(localValue);
    }
    
    public override ICorDebugFrameEx.CorFrameType GetFrameType() => ICorDebugFrameEx.CorFrameType.ILFrame;

    /// <summary>
    /// Hides the base method with new, so callers holding a CorIlFrame get the IL-specific
    /// interface. Calls through CorFrameBase still return the same object, typed as ICorDebugFrame.
    /// </summary>
    public new ICorDebugILFrame GetCorDebugFrame() => myILFrame;

    public IpAndMappingResult GetIPAndMappingResult()
    {
      // A failed GetIP here goes through AssertSucceeded. GetIPAndMappingResultSafe returns null
      // for the same failure instead.
      myILFrame.GetIP(out uint ip, out CorDebugMappingResult mappingResult).AssertSucceeded("myILFrame.GetIP(out var ip, out var mappingResult)");
      return new IpAndMappingResult(ip, mappingResult);
    }

    public IpAndMappingResult? GetIPAndMappingResultSafe()
    {
      int hr = myILFrame.GetIP(out uint ip, out CorDebugMappingResult mappingResult);
      if (HResultHelpers.FAILED(hr))
        return null;
      return new IpAndMappingResult(ip, mappingResult);
    }

    
    public uint GetLocalsCount()
    {
      // Counts by creating a fresh enumerator on each call and asking it for its count. The
      // enumerator itself is not kept.
      myILFrame.EnumerateLocalVariables(out ICorDebugValueEnum enumLocalVars).AssertSucceeded("frame.EnumerateLocalVariables(out enumLocalVars)");
      enumLocalVars.GetCount(out uint celtLocalVars).AssertSucceeded("enumLocalVars.GetCount(&celtLocalVars)");
      return celtLocalVars;
    }

    public uint GetArgumentsCount()
    {
      // Same pattern as GetLocalsCount, but over the argument enumerator.
      myILFrame.EnumerateArguments(out ICorDebugValueEnum enumLocalVars).AssertSucceeded("frame.EnumerateLocalVariables(out enumLocalVars)");
      enumLocalVars.GetCount(out uint celtArgs).AssertSucceeded("enumLocalVars.GetCount(&celtLocalVars)");
      return celtArgs;
    }

    public ICorValue GetArgument(int argumentIndex)
    {
      // Failures become an argument read error, mirroring GetLocalVariable.
      var hr = myILFrame.GetArgument(argumentIndex, out var argumentValue);

      if (HResultHelpers.FAILED(hr))
        throw ValueErrors.ArgumentReadError(HResultHelpers.GetFullMessageForHr((HResults) hr));

      return SimpleCorValue.Create(argumentValue);
    }

    public override bool Equals(object obj)
    {
      return obj is CorIlFrame other && Equals(other);
    }

    public override bool Equals(ICorFrame other)
    {
      return other is CorIlFrame corIlFrame && Equals(corIlFrame);
    }

    /// <summary>
    /// Both public Equals overloads funnel here. The exact-type check means an instance of a
    /// derived class never equals a plain CorIlFrame, even around the same COM frame. The COM
    /// objects themselves are compared with object.Equals.
    /// </summary>
    private bool Equals(CorIlFrame other)
    {
      return GetType() == other.GetType() && Equals(myILFrame, other.myILFrame);
    }

    /// <summary>
    /// Hashes the same field that equality compares, so equal frames land in the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
      return myILFrame != null ? myILFrame.GetHashCode() : 0;
    }
  }
}
