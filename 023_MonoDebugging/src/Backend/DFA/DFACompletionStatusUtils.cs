
/*
 * Extension on a DFA completion status that returns true only for the three
 * ExceptionEmittedToIL_PredictedFailsOfPositiveResult statuses listed, and false for every other
 * value.
 */
namespace Mono.Debugging.Backend.DFA
{
  public static class DFACompletionStatusUtils
  {
    public static bool IsExceptionCausedByRoslynRecompilation(this DFACompletionStatus status)
    {
      switch (status)
      {
        case DFACompletionStatus.ExceptionEmittedToIL_PredictedFailsOfPositiveResult_NativeLocalOrParam:
        case DFACompletionStatus.ExceptionEmittedToIL_PredictedFailsOfPositiveResult_ToolchainFeature:
        case DFACompletionStatus.ExceptionEmittedToIL_PredictedFailsOfPositiveResult_ConstVar:
          return true;
      }

      return false;
    }
  }
}
