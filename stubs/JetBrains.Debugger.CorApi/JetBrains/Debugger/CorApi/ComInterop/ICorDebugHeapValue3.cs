// Stand-in for the CLR debugging API interface ICorDebugHeapValue3: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHeapValue3
  {
  }
}
