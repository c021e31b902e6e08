// Stand-in for the CLR debugging API interface ICorDebugFunction2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunction2
  {
    int GetJMCStatus(out int isJustMyCode);
    int GetVersionNumber(out uint version);
  }
}
