// Stand-in for the CLR debugging API interface ICorDebugBlockingObjectEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugBlockingObjectEnum
  {
    int Next(uint count, CorDebugBlockingObject[] values, out uint fetched);
  }
}
