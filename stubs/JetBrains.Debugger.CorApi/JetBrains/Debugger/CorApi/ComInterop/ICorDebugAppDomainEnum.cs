// Stand-in for the CLR debugging API interface ICorDebugAppDomainEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomainEnum
  {
    int Next(uint count, ICorDebugAppDomain[] values, out uint fetched);
  }
}
