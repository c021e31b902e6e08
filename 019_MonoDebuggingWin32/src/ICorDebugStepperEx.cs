using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>Stepper helpers over the CLR debugging API in their plain form.</summary>
  public static class ICorDebugStepperEx
  {
    /// <summary>Steps (into calls or over them) until the IP leaves the ranges; throws when the API refuses.</summary>
    public static void StepRange([NotNull] this ICorDebugStepper stepper, bool isInto, [NotNull] COR_DEBUG_STEP_RANGE[] ranges) =>
      stepper.StepRange(isInto.ToInt(), ranges, (uint) ranges.Length).AssertSucceeded("stepper.StepRange()");
  }
}
