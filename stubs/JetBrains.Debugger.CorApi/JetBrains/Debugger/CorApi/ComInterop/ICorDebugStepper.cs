// Stand-in for the CLR debugging API interface ICorDebugStepper: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStepper
  {
    int Step(int stepIn);

    int StepOut();

    int StepRange(int stepIn, COR_DEBUG_STEP_RANGE[] ranges, uint rangeCount);

    int Deactivate();
  }
}
