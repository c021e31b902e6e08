// Stand-in for the CLR debugging API interface ICorDebugFrameEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFrameEnum
  {
    int Next(uint count, ICorDebugFrame[] frames, out uint fetched);
  }
}
