// Stand-in for the CLR debugging API interface ICorDebugValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValue
  {
    int GetSize(out uint size);
  }
}
