using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  public partial class DeOptimizeCallingMethodStepListener
  {
    /// <summary>
    /// Whether the runtime can turn a function's optimizations off (its functions are ICorDebugFunction5): the same for
    /// every function of the session, so it is asked once, of the first step that has a function to read calls from.
    /// </summary>
    private bool IsApplicable(CorStepContext stepContext)
    {
      if (stepContext.Function == null)
        return false;
      myIsApplicable ??= stepContext.Function.QueryInterfaceOrNull<ICorDebugFunction5>() != null;
      return myIsApplicable.Value;
    }
  }
}
