// Stand-in for the CLR debugging API interface ICorDebugAssemblyEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAssemblyEnum
  {
    int Next(uint count, ICorDebugAssembly[] values, out uint fetched);
  }
}
