// Stand-in for the CLR debugging API interface ICorDebugHandleValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHandleValue : ICorDebugReferenceValue
  {
    int Dispose();
  }
}
