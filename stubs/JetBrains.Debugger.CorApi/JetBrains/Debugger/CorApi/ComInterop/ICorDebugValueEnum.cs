// Stand-in for the CLR debugging API interface ICorDebugValueEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValueEnum
  {
    int GetCount(out uint count);
  }
}
