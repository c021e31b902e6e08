// Stand-in for the CLR debugging API interface ICorDebugTypeEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugTypeEnum
  {
    int Next(uint count, ICorDebugType[] types, out uint fetched);
  }
}
