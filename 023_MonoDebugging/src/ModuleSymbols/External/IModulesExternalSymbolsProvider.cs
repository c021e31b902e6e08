using System;
using JetBrains.Annotations;

namespace Mono.Debugging.ModuleSymbols.External
{
  public interface IModulesExternalSymbolsProvider
  {
    /// <summary>
    /// Creates the instance on first request for an Mvid and never returns null.
    /// </summary>
    [NotNull]
    IModulesExternalSymbols GetOrCreateSymbolsFor(Guid mvid);
  }
}
