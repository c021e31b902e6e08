// Stand-in for the CLR debugging API interface ICorDebugThreadEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThreadEnum
  {
    int Next(uint count, ICorDebugThread[] threads, out uint fetched);
  }
}
