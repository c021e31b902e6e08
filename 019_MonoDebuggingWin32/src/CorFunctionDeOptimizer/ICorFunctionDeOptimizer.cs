using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.CorFunctionDeOptimizer
{
  /// <summary>Turns off the JIT's optimizations for a function, where the session and the runtime allow it.</summary>
  public interface ICorFunctionDeOptimizer
  {
    bool IsDeOptimizationIsEnabled(ulong appDomainId);

    /// <summary>True when this call turned them off; never throws.</summary>
    bool DeOptimizeIfNeededSafe(ICorDebugFunction function, CorModuleInfo corModuleInfo);
  }
}
