// Stand-in for the CLR debugging API interface ICorDebugModuleEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModuleEnum
  {
    int Next(uint count, ICorDebugModule[] values, out uint fetched);
  }
}
