using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  /// <summary>A value of the CLR debugging API engine: the debuggee value it wraps.</summary>
  public interface ICorValue
  {
    ICorDebugValue Value { get; }
  }
}
