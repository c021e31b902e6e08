// Stand-in for the CLR debugging API interface ICorDebugModule2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModule2
  {
  }
}
