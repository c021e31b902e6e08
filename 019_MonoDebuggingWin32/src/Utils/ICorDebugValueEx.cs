using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.Utils;

public static class ICorDebugValueEx
{
  /// <summary>A strong handle to the heap value, which keeps it alive and valid across continues until disposed.</summary>
  public static ICorDebugHandleValue GetStrongHandleValue(this ICorDebugValue value)
  {
    value.QueryInterface<ICorDebugHeapValue2>().CreateHandle(CorDebugHandleType.HANDLE_STRONG, out var handle)
      .AssertSucceeded("Could not create a strong handle for the value.");
    return handle;
  }

  /// <summary>A pinned handle to the heap value, which keeps it at its address until disposed; null when none can be made.</summary>
  public static System.IDisposable GetPinnedHandleValue(this ICorDebugValue value) =>
    value.QI<ICorDebugHeapValue2>() is { } heapValue && heapValue.CreateHandle(CorDebugHandleType.HANDLE_PINNED, out var handle).SUCCEEDED()
      ? new PinnedHandle(handle)
      : null;

  private sealed class PinnedHandle(ICorDebugHandleValue handle) : System.IDisposable
  {
    public void Dispose() => handle.Dispose();
  }
}
