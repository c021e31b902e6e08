/*
 * A module's internal symbols. Load and both Update overloads return either the resulting symbols
 * data or a failure reason; Update works from raw bytes or from a file path with an optional
 * version-mismatch allowance. EnC deltas are applied separately with a boolean result, and
 * Changed, GetSymbols and GetInternalSymbolsInfo expose the current state.
 */
using System.Collections.Generic;
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.ModuleSymbols.External;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  public interface IModuleInternalSymbols : IInnerModuleSymbols
  {
    ISignal<Unit> Changed { get; }
    IReadOnlyCollection<LoadedSymbols> GetSymbols();
    InternalSymbolsInfo GetInternalSymbolsInfo();
    OneOf<SymbolsData, SymbolsLoadingFailureReason> Load();
    OneOf<SymbolsData, SymbolsLoadingFailureReason> Update([NotNull] byte[] symbols, DebugSymbolsKind debugSymbolsKind);
    OneOf<SymbolsData, SymbolsLoadingFailureReason> Update([NotNull] FileSystemPath symbolsPath, bool allowVersionsMismatch, DebugSymbolsKind debugSymbolsKind);
    bool ApplyEditAndContinueDelta(EnCDelta enCDelta);
  }
}
