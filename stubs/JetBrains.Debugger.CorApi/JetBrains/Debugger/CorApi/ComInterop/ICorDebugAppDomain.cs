// Stand-in for the CLR debugging API interface ICorDebugAppDomain: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomain
  {
  }
}
