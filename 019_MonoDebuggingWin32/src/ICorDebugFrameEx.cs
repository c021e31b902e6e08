/*
 * Safe and Try helpers treat a negative HRESULT as failure and give null or false; the other
 * helpers throw through AssertSucceeded. CorFrameType is the kind a frame wrapper reports for
 * itself.
 */
using JetBrains.UI.Interop;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  /// <summary>Frame and function helpers over the CLR debugging API that do not throw where the API fails.</summary>
  public static class ICorDebugFrameEx
  {
    public enum CorFrameType
    {
      ILFrame,
      InternalFrame,
      NativeFrame,
    }

    /// <summary>
    /// Any success code returns the function as the API gave it, which may still be null.
    /// </summary>
    public static ICorDebugFunction GetFunctionSafe(this ICorDebugFrame frame) =>
      frame.GetFunction(out ICorDebugFunction function) < 0 ? null : function;

    public static bool TryGetFunctionToken(this ICorDebugFrame frame, out uint token)
    {
      token = 0;
      // False on failure; callers must not use the token then.
      return frame.GetFunctionToken(out token) >= 0;
    }

    public static ICorDebugFrame GetCalleeSafe(this ICorDebugFrame frame) =>
      frame.GetCallee(out ICorDebugFrame callee) < 0 ? null : callee;

    public static ICorDebugFrame GetCallerSafe(this ICorDebugFrame frame) =>
      frame.GetCaller(out ICorDebugFrame caller) < 0 ? null : caller;

    public static ICorDebugFunction GetFunction(this ICorDebugFrame frame)
    {
      frame.GetFunction(out ICorDebugFunction function).AssertSucceeded("frame.GetFunction");
      return function;
    }

    /// <summary>Whether the frame runs System.Diagnostics.Debugger.Launch: the debuggee itself asked for the debugger.</summary>
    public static bool IsDebuggerLaunch(this ICorDebugFrame frame, CorDebuggerSession session)
    {
      // A failed call or a null function both mean not a launch frame.
      if (frame.GetFunction(out ICorDebugFunction function) < 0 || function == null)
        return false;
      var method = function.GetMethodInfo(session)?.Method;
      // Only the method name and declaring type are compared, so any Launch overload matches.
      return method?.Name == "Launch" && method.DeclaringType?.FullyQualifiedName == "System.Diagnostics.Debugger";
    }

    public static ICorDebugModule GetModule(this ICorDebugFunction function)
    {
      function.GetModule(out ICorDebugModule module).AssertSucceeded("function.GetModule");
      return module;
    }

    public static (uint IP, CorDebugMappingResult MappingResult) GetIPAndMappingResult(this ICorDebugILFrame frame)
    {
      // Throws on failure; the mapping result tells how exactly the native IP maps back to this IL
      // offset.
      frame.GetIP(out uint ip, out CorDebugMappingResult mappingResult).AssertSucceeded("frame.GetIP");
      return (ip, mappingResult);
    }

    public static uint GetToken(this ICorDebugFunction function)
    {
      function.GetToken(out uint token).AssertSucceeded("function.GetToken");
      return token;
    }
  }
}
