using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugValue2Ex
  {
    /// <summary>The value's exact runtime type, with its type arguments; throws when the API cannot give it.</summary>
    public static ICorDebugType GetExactType(this ICorDebugValue value)
    {
      value.QueryInterface<ICorDebugValue2>().GetExactType(out var type).AssertSucceeded("value.GetExactType");
      return type;
    }
  }
}
