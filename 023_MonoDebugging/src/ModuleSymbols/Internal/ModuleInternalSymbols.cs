/*
 * Keeps the debug symbols loaded for one module and answers symbol queries about it. Load and both
 * Update overloads get a result from the session's symbol reader factory. Load uses the subclass's
 * LoadInitialSymbols, while Update uses in-memory bytes or a file path. Every result then goes
 * through ProcessSymbolsLoadingResult, which writes a line to the debugger output and, on success,
 * swaps in the new reader, replaces the loaded-symbols set and fires Changed. Each public member
 * first asserts access on the lock from GetLock: read access for queries, write access for
 * anything that changes state. Callers therefore take that lock around their calls.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using JetBrains.Util.Threading;
using Microsoft.DiaSymReader;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;
using Debugger.Common;
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Location;
using Debugger.Common.Location.Utils;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  /// <summary>
  /// Abstract base whose subclasses decide where the initial symbols come from; all queries are
  /// forwarded to the inner SymbolsReader.
  /// </summary>
  public abstract class ModuleInternalSymbols<TModule> : IModuleInternalSymbols,
                                                         IInnerModuleSymbols,
                                                         ISymbolsReader
    where TModule : IModuleInfo
  {
    [NotNull] protected readonly TModule myModuleInfo;
    private readonly SymbolsLock myLock;
    [NotNull] private readonly SymbolsReader myReader;
    /// <summary>
    /// After a successful load this holds exactly one entry, and before any load it is empty.
    /// </summary>
    [NotNull] private readonly HashSet<LoadedSymbols> myLoadedSymbols;
    /// <summary>
    /// Fired once after each successful load or update, after the reader and symbol set have been
    /// replaced.
    /// </summary>
    private readonly Signal<Unit> mySignal;
    /// <summary>
    /// Supplies the symbol reader factory and receives the load messages shown in the debugger
    /// output.
    /// </summary>
    private IDebuggerSessionInternal myDebuggerSession;

    protected ModuleInternalSymbols([NotNull] TModule moduleInfo, [NotNull] IDebuggerSessionInternal debuggerSession)
    {
      myDebuggerSession = debuggerSession;
      // Each module gets its own lock, so locking one module's symbols does not block another's.
      myLock = new SymbolsLock(moduleInfo.Session);
      myModuleInfo = moduleInfo;
      myReader = new SymbolsReader();
      myLoadedSymbols = new HashSet<LoadedSymbols>();
      mySignal = new Signal<Unit>();
    }

    [NotNull]
    private IManagedSymbolReaderFactory SymbolReaderFactory => myDebuggerSession.SymbolReaderFactory;

    private Lifetime ModuleLifetime => myModuleInfo.Lifetime;

    public ISignal<Unit> Changed => mySignal;

    public IReaderWriterLock GetLock() => myLock;

    public IReadOnlyCollection<LoadedSymbols> GetSymbols()
    {
      myLock.AssertReadAccessAllowed();

      // ToArray returns a copy, so the caller can enumerate it after the read lock is released
      // without seeing later replacements.
      return myLoadedSymbols.ToArray();
    }

    public InternalSymbolsInfo GetInternalSymbolsInfo()
    {
      myLock.AssertReadAccessAllowed();

      return myReader.GetInternalSymbolsInfo();
    }

    public OneOf<SymbolsData, SymbolsLoadingFailureReason> Load()
    {
      using (PerfStatCookie.MeasureScope("ModuleInternalSymbols`1.Load"))
      {
        // A write lock is required because a successful load replaces the reader and clears the
        // symbol set.
        myLock.AssertWriteAccessAllowed();

        var symbolsLoadingResult = LoadInitialSymbols();
        return ProcessSymbolsLoadingResult(symbolsLoadingResult);
      }
    }

    protected abstract OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadInitialSymbols();

    /// <summary>
    /// Symbols given as bytes are always accepted even when their version does not match the
    /// assembly, because LoadSymbols passes allowVersionsMismatch as true.
    /// </summary>
    public OneOf<SymbolsData, SymbolsLoadingFailureReason> Update([NotNull] byte[] symbols,
                                                                  DebugSymbolsKind debugSymbolsKind)
    {
      myLock.AssertWriteAccessAllowed();

      var symbolsLoadingResult = LoadSymbols(symbols, debugSymbolsKind);
      return ProcessSymbolsLoadingResult(symbolsLoadingResult);
    }

    public OneOf<SymbolsData, SymbolsLoadingFailureReason> Update(
      [NotNull] FileSystemPath symbolsPath,
      bool allowVersionsMismatch,
      DebugSymbolsKind debugSymbolsKind)
    {
      myLock.AssertWriteAccessAllowed();

      var symbolsLoadingResult = LoadSymbolsFromPath(symbolsPath, allowVersionsMismatch, debugSymbolsKind);
      return ProcessSymbolsLoadingResult(symbolsLoadingResult);
    }

    /// <summary>
    /// Returns false when no reader has been loaded yet; otherwise it returns whatever the current
    /// reader reports.
    /// </summary>
    public bool ApplyEditAndContinueDelta(EnCDelta enCDelta)
    {
      myLock.AssertWriteAccessAllowed();

      return myReader.ApplyEditAndContinueDelta(enCDelta);
    }

    /// <summary>
    /// Returns null when no symbols are loaded.
    /// </summary>
    public IManagedSymbolMethod GetMethod(uint token,
                                          SymbolsSourceType symbolsType,
                                          bool ignoreRestrictions)
    {
      myLock.AssertReadAccessAllowed();

      return myReader.GetMethod(token, symbolsType, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url,
                                              SymbolsSourceType symbolsType,
                                              bool ignoreRestrictions)
    {
      myLock.AssertReadAccessAllowed();

      return myReader.GetDocument(url, symbolsType, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath,
                                              SymbolsSourceType symbolsType,
                                              bool ignoreRestrictions)
    {
      myLock.AssertReadAccessAllowed();

      return myReader.GetDocument(userPath, symbolsType, ignoreRestrictions);
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType,
                                                              bool ignoreRestrictions)
    {
      myLock.AssertReadAccessAllowed();

      return myReader.GetDocuments(symbolsType, ignoreRestrictions);
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType)
      where T : class, ISymUnmanagedReader
    {
      myLock.AssertReadAccessAllowed();

      return myReader.TryGetUnmanagedReader<T>(symbolsType);
    }

    /// <summary>
    /// Builds the SymbolsInfo from in-memory bytes and attaches the module's assembly location only
    /// when the module has a non-empty assembly path; otherwise the assembly path is null.
    /// </summary>
    protected OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadSymbols(
      [NotNull] byte[] symbols,
      DebugSymbolsKind symbolsKind)
    {
      var symbolsLocation = symbols.ToSymbolsLocation();
      var symbolsInfo = new SymbolsInfo(
        symbolsLocation,
        assemblyPath: myModuleInfo.AssemblyPath.IsNullOrEmpty()
          ? null
          : myModuleInfo.AssemblyPath.ToAssemblyLocation(),
        symbolsKind);

      return SymbolReaderFactory.CreateManagedSymbolReader(ModuleLifetime, symbolsInfo,
                                                              allowVersionsMismatch: true,
                                                              myModuleInfo);
    }

    /// <summary>
    /// Lets a subclass start from the assembly file and have the factory find its symbols, rather
    /// than naming a symbols file itself.
    /// </summary>
    protected OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadSymbolsFromAssemblyPath(
      [NotNull] FileSystemPath assemblyPath,
      DebugSymbolsKind symbolsKind)
    {
      return SymbolReaderFactory.CreateManagedSymbolReaderForAssembly(ModuleLifetime, assemblyPath, symbolsKind,
                                                                         myModuleInfo);
    }

    /// <summary>
    /// Same construction as LoadSymbols but reads from a file and passes on the caller's
    /// version-mismatch choice.
    /// </summary>
    protected OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadSymbolsFromPath(
      [NotNull] FileSystemPath symbolsPath,
      bool allowVersionsMismatch,
      DebugSymbolsKind symbolsKind)
    {
      var symbolsLocation = symbolsPath.ToSymbolsLocation();
      var symbolsInfo = new SymbolsInfo(
        symbolsLocation,
        assemblyPath: myModuleInfo.AssemblyPath.IsNullOrEmpty()
          ? null
          : myModuleInfo.AssemblyPath.ToAssemblyLocation(),
        symbolsKind);

      return SymbolReaderFactory.CreateManagedSymbolReader(ModuleLifetime, symbolsInfo,
                                                              allowVersionsMismatch,
                                                              myModuleInfo);
    }

    /// <summary>
    /// Shared by Load and both Update overloads. A failure is logged and returned, but it leaves
    /// the previous reader and symbol set in place.
    /// </summary>
    private OneOf<SymbolsData, SymbolsLoadingFailureReason> ProcessSymbolsLoadingResult(
      OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingResult)
    {
      LogSymbolsLoadingResult(symbolsLoadingResult.IsSuccess);

      if (!symbolsLoadingResult.IsSuccess)
      {
        return symbolsLoadingResult.GetFailure();
      }

      // Clearing before adding keeps the set to a single entry, so symbols from an earlier load
      // never linger beside the new ones.
      myLoadedSymbols.Clear();

      var value = symbolsLoadingResult.GetValue();
      // The reader is replaced before the signal fires, so Changed handlers that query this object
      // already see the new symbols.
      this.myReader.SetReader(value.Reader);
      // The new entry is tagged with the default DebugDataOrigin value.
      this.myLoadedSymbols.Add(new LoadedSymbols(value.Symbols, default(DebugDataOrigin)));

      mySignal.Fire();

      return symbolsLoadingResult;
    }

    /// <summary>
    /// On success the message shows the path quoted if needed. On failure it shows the full path
    /// and reports a missing or unreadable pdb.
    /// </summary>
    private void LogSymbolsLoadingResult(bool areSymbolsLoaded)
    {
      var assemblyPath = myModuleInfo.AssemblyPath;
      myDebuggerSession.OnDebuggerOutput(false,
                             areSymbolsLoaded
                               ? $"Symbols for module {assemblyPath.QuoteIfNeeded()} loaded"
       : $"Pdb file for assembly {assemblyPath.FullPath} was not found or failed to read");
    }
  }
}
