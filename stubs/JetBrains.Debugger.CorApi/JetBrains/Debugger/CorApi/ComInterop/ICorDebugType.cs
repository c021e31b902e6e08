// Stand-in for the CLR debugging API interface ICorDebugType: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugType
  {
  }
}
