using System;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>A frame of the CLR debugging API engine: the debuggee frame it wraps and its neighbours.</summary>
  public interface ICorFrame : IEquatable<ICorFrame>
  {
    ICorDebugFrame GetCorDebugFrame();

    ICorDebugFunction GetFunction();

    /// <summary>The function, or null when the API cannot give it.</summary>
    ICorDebugFunction GetFunctionSafe();

    uint GetFunctionTokenSafe();

    bool IsJustMyCodeFrame();

    ICorFrame GetCalleeSafe();

    ICorFrame GetCallerSafe();

    bool IsExceptionTrace { get; }

    ICorDebugFrameEx.CorFrameType GetFrameType();
  }
}
