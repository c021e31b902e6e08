using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugFunctionEx
  {
    /// <summary>The function's IL code; throws when the API cannot give it.</summary>
    public static ICorDebugCode GetILCode(this ICorDebugFunction function)
    {
      function.GetILCode(out var code).AssertSucceeded("function.GetILCode()");
      return code;
    }

    /// <summary>Whether edit and continue gave the function a new version of its body.</summary>
    public static bool IsEncAppliedTo(this ICorDebugFunction function) =>
      function.QI<ICorDebugFunction2>() is { } function2 && function2.GetVersionNumber(out var version) >= 0 && version > 1;
  }
}
