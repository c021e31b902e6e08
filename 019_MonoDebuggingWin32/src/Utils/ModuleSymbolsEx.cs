using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Win32.Utils
{
  public static class ModuleSymbolsEx
  {
    /// <summary>The function's method in the module's symbols of that source; null when they do not hold it.</summary>
    [CanBeNull]
    public static IManagedSymbolMethod GetSymbolMethod([NotNull] this IReadonlyModuleSymbols symbols, [NotNull] ICorDebugFunction function,
      SymbolsSourceType symbolsType) =>
      symbols.GetMethod(function.GetToken(), symbolsType);
  }
}
