// Stand-in for the CLR debugging API enumeration CorDebugStepReason: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugStepReason
  {
    STEP_CALL,
    STEP_NORMAL,
    STEP_RETURN,
  }
}
