// Stand-in for the CLR debugging API interface ICorDebug: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebug
  {
  }
}
