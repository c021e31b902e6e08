using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;

namespace Mono.Debugging.Win32.Utils;

public partial struct PinnedICorDebugValueCookie<T>
{
  /// <summary>Releases the strong handle, if one was made; the value is not valid afterwards.</summary>
  public void Dispose()
  {
    if (!Success) return;
    Success = false;
    _value.QI<ICorDebugHandleValue>()?.Dispose();
  }
}
