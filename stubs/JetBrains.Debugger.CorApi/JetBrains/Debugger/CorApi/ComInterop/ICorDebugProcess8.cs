// Stand-in for the CLR debugging API interface ICorDebugProcess8: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess8
  {
    int EnableExceptionCallbacksOutsideOfMyCode(int enableExceptionsOutsideOfJMC);
  }
}
