using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;

namespace Mono.Debugging.Win32
{
  public static class ICorValueEx
  {
    /// <summary>Whether the value can still be used: a heap value until the runtime invalidates it (a continue may), any other value while it is there.</summary>
    public static bool IsValid(this ICorValue value) =>
      value.Value is { } corValue && (corValue.QI<ICorDebugHeapValue>() is not { } heapValue || heapValue.IsValid(out var valid) >= 0 && valid != 0);
  }
}
