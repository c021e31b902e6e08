// Stand-in for the CLR debugging API enumeration CorDebugExceptionCallbackType: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugExceptionCallbackType
  {
    DEBUG_EXCEPTION_CATCH_HANDLER_FOUND,
    DEBUG_EXCEPTION_FIRST_CHANCE,
    DEBUG_EXCEPTION_UNHANDLED,
    DEBUG_EXCEPTION_USER_FIRST_CHANCE,
  }
}
