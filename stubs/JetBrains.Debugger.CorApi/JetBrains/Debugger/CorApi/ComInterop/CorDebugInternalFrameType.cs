// Stand-in for the CLR debugging API enumeration CorDebugInternalFrameType: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugInternalFrameType
  {
    STUBFRAME_APPDOMAIN_TRANSITION,
    STUBFRAME_FUNC_EVAL,
    STUBFRAME_LIGHTWEIGHT_FUNCTION,
    STUBFRAME_M2U,
    STUBFRAME_U2M,
  }
}
