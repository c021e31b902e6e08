using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>Function helpers over the CLR debugging API in their plain return form.</summary>
  public static class ICorDebugFunctionEx
  {
    /// <summary>The function's version (it grows with each edit applied to it); throws when the API cannot give it.</summary>
    public static uint GetVersionNumber([NotNull] this ICorDebugFunction function)
    {
      function.QueryInterface<ICorDebugFunction2>().GetVersionNumber(out var version).AssertSucceeded("function.GetVersionNumber()");
      return version;
    }

    /// <summary>The version of the function's latest edit; throws when the API cannot give it.</summary>
    public static uint GetCurrentVersionNumber([NotNull] this ICorDebugFunction function)
    {
      function.GetCurrentVersionNumber(out var version).AssertSucceeded("function.GetCurrentVersionNumber()");
      return version;
    }

    /// <summary>The function's IL code, with the API's result.</summary>
    public static HResults TryGetILCode([NotNull] ICorDebugFunction function, out ICorDebugCode code) =>
      (HResults) function.GetILCode(out code);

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
