/*
 * A read-only view of one module's symbols: internal symbols info, lookups of methods and
 * documents, the document list, unmanaged readers, the loaded symbols and a Changed signal. The
 * lookups mirror ISymbolsReader but default ignoreRestrictions to false, so callers may omit it.
 */
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols
{
  public interface IReadonlyModuleSymbols
  {
    InternalSymbolsInfo GetInternalSymbolsInfo();

    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions = false);

    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] ISymbolUrl url,
                             SymbolsSourceType symbolsType,
                             bool ignoreRestrictions = false);

    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] IUserDebugPath userPath,
                             SymbolsSourceType symbolsType,
                             bool ignoreRestrictions = false);

    /// <summary>
    /// Marked never null, so a module with no documents yields an empty list rather than null.
    /// </summary>
    [NotNull]
    IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions = false);

    [CanBeNull]
    T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType)
      where T : class, ISymUnmanagedReader;

    bool DecompiledSourcesEnabled();

    [NotNull]
    IReadOnlyCollection<LoadedSymbols> GetSymbols();

    [NotNull]
    ISignal<Unit> Changed { get; }
  }
}
