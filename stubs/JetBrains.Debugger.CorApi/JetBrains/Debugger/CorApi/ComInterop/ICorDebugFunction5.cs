// Stand-in for the CLR debugging API interface ICorDebugFunction5: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunction5
  {
    int AreOptimizationsDisabled(out bool disabled);
    int DisableOptimizations();
  }
}
