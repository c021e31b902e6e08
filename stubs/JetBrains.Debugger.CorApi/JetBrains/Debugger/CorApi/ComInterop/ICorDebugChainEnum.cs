// Stand-in for the CLR debugging API interface ICorDebugChainEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugChainEnum
  {
    int Next(uint count, ICorDebugChain[] chains, out uint fetched);
  }
}
