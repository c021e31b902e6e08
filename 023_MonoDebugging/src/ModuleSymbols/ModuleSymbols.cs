/*
 * Wraps one module's symbols as two stores, internal and external, each guarded by its own
 * reader-writer lock, and exposes loading, updating and lookups over them. Loads and updates take
 * write locks and run their work through HandleSymbolsLoad or HandleSymbolsUpdate. Both clear the
 * promote-external flag on success, and HandleSymbolsUpdate also reports file-system symbol
 * locations to the backend modules manager. Lookups go through GetReader, which asks the subclass
 * which stores to read and wraps them in a reader that takes their read locks for each call.
 * Change events from both stores are merged into the single Changed signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Threading;
using Debugger.Common;
using Debugger.Common.EnC;
using Debugger.Common.Location;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Microsoft.DiaSymReader;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols.Internal;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;

#nullable enable
namespace Mono.Debugging.ModuleSymbols
{
  public abstract class ModuleSymbols<TModule> : IModuleSymbols, IReadonlyModuleSymbols
    where TModule : IModuleInfo
  {
    [NotNull]
    private readonly TModule myModuleInfo;
    [NotNull]
    protected readonly IModuleInternalSymbols InternalSymbols;
    [NotNull]
    protected readonly IModuleExternalSymbols ExternalSymbols;
    /// <summary>
    /// Read and written outside the symbol locks: PromoteExternalSymbols sets it, Demote and
    /// successful loads or updates clear it, and GetReader reads it on every lookup.
    /// </summary>
    private volatile bool myPromoteExternalSymbols;
    /// <summary>
    /// Taken from the store itself in the constructor; each method here that touches the internal
    /// store directly holds this lock.
    /// </summary>
    private readonly IReaderWriterLock myInternalSymbolsLock;
    private readonly IReaderWriterLock myExternalSymbolsLock;
    private readonly SymbolsEventHandler myChangeHandler;

    public ISignal<Unit> Changed => myChangeHandler.Changed;

    /// <summary>
    /// Subclasses pick the stores to read for a source type and options. An empty list makes
    /// GetReader return null, so lookups give null or an empty list.
    /// </summary>
    protected abstract IReadOnlyList<IInnerModuleSymbols> GetSymbolsToRead(
      SymbolsSourceType symbolsSourceType,
      SymbolsReaderOptions options);

    protected ModuleSymbols(
      [NotNull] TModule moduleInfo,
      [NotNull] IModuleInternalSymbols internalSymbols,
      [NotNull] IModuleExternalSymbols externalSymbols)
    {
      this.myModuleInfo = moduleInfo;
      this.InternalSymbols = internalSymbols;
      this.ExternalSymbols = externalSymbols;
      this.myChangeHandler = new SymbolsEventHandler(moduleInfo.Lifetime);
      this.myInternalSymbolsLock = internalSymbols.GetLock();
      this.myExternalSymbolsLock = externalSymbols.GetLock();
      // Both stores feed the same handler, so Changed fires for a change in either one. Both
      // subscriptions end with the module lifetime.
      internalSymbols.Changed.Advise(moduleInfo.Lifetime, new System.Action(this.myChangeHandler.SymbolsChanged));
      externalSymbols.Changed.Advise(moduleInfo.Lifetime, new System.Action(this.myChangeHandler.SymbolsChanged));
      // Symbol paths sent by the backend arrive in LoadSymbolsFromBackend. This subscription is
      // made before the module is reported as created on the next line.
      moduleInfo.Session.BackendModulesManager.SubscribeToSymbolsLoad((IModuleInfo) moduleInfo, new System.Action<FileSystemPath>(this.LoadSymbolsFromBackend));
      moduleInfo.Session.BackendModulesManager.ModuleCreated((IModuleInfo) moduleInfo);
    }

    public InternalSymbolsInfo GetInternalSymbolsInfo()
    {
      using (this.myInternalSymbolsLock.UsingReadLock())
        return this.InternalSymbols.GetInternalSymbolsInfo();
    }

    public SymbolsLoadingResult Load(SymbolsSearchPlace symbolsSearchPlace)
    {
      using (PerfStatCookie.MeasureScope("ModuleSymbols`1.Load", (Action<PerfStatCookie>) null))
      {
        // Both write locks are held for the whole sequence, internal first and then external.
        // GetSymbols takes its read locks in the same order.
        using (this.myInternalSymbolsLock.UsingWriteLock())
        {
          using (this.myExternalSymbolsLock.UsingWriteLock())
          {
            OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingFailureReason = this.HandleSymbolsLoad(new Func<OneOf<SymbolsData, SymbolsLoadingFailureReason>>(this.InternalSymbols.Load));
            // Stops on an internal success. It also stops when neither Remote nor RemoteCache is
            // allowed, and then the internal failure is returned unchanged.
            if (symbolsLoadingFailureReason.IsSuccess || !symbolsSearchPlace.HasAny<SymbolsSearchPlace>(SymbolsSearchPlace.Remote, SymbolsSearchPlace.RemoteCache))
              return symbolsLoadingFailureReason.ToSymbolsLoadingResult<SymbolsData>();
            // The flag passed is whether Remote itself is requested, so RemoteCache alone passes
            // false. On success the external store gives a file-system path to the fetched
            // symbols.
            OneOf<FileSystemPath, SymbolsLoadingFailureReason> externalSymbolsUpdateResult = this.ExternalSymbols.Load(symbolsSearchPlace.Has(SymbolsSearchPlace.Remote));
            if (!externalSymbolsUpdateResult.IsSuccess)
              return externalSymbolsUpdateResult.ToSymbolsLoadingResult<FileSystemPath>();
            // The fetched file is applied to the internal store without allowing a version
            // mismatch. Unlike the first attempt, this goes through HandleSymbolsUpdate, so the
            // new location is also reported to the backend.
            return this.HandleSymbolsUpdate(new Func<OneOf<SymbolsData, SymbolsLoadingFailureReason>>((() => this.InternalSymbols.Update(externalSymbolsUpdateResult.GetValue(), false, DebugSymbolsKind.Io)))).ToSymbolsLoadingResult<SymbolsData>();
          }
        }
      }
    }

    public SymbolsLoadingResult Update(byte[] symbols, DebugSymbolsKind debugSymbolsKind)
    {
      OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingFailureReason;
      // Only the internal write lock is taken; the external store is not touched.
      using (this.myInternalSymbolsLock.UsingWriteLock())
        symbolsLoadingFailureReason = this.HandleSymbolsUpdate(() => this.InternalSymbols.Update(symbols, debugSymbolsKind));
      return symbolsLoadingFailureReason.ToSymbolsLoadingResult<SymbolsData>();
    }

    public SymbolsLoadingResult Update(
      FileSystemPath symbolsPath,
      bool allowVersionsMismatch,
      DebugSymbolsKind debugSymbolsKind)
    {
      OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingFailureReason;
      using (this.myInternalSymbolsLock.UsingWriteLock())
        symbolsLoadingFailureReason = this.HandleSymbolsUpdate(() => this.InternalSymbols.Update(symbolsPath, allowVersionsMismatch, debugSymbolsKind));
      return symbolsLoadingFailureReason.ToSymbolsLoadingResult<SymbolsData>();
    }

    /// <summary>
    /// The delta is applied under the internal write lock but bypasses HandleSymbolsUpdate. The
    /// promote flag keeps its value and nothing is reported to the backend.
    /// </summary>
    public bool ApplyEditAndContinueDelta(EnCDelta enCDelta)
    {
      using (this.myInternalSymbolsLock.UsingWriteLock())
        return this.InternalSymbols.ApplyEditAndContinueDelta(enCDelta);
    }

    /// <summary>
    /// Takes effect from the next GetReader call. A later successful load or update clears the flag
    /// again.
    /// </summary>
    public void PromoteExternalSymbols() => this.myPromoteExternalSymbols = true;

    public void DemoteExternalSymbols() => this.myPromoteExternalSymbols = false;

    public bool DecompiledSourcesEnabled()
    {
      using (this.myExternalSymbolsLock.UsingReadLock())
        return this.ExternalSymbols.DecompiledSourcesEnabled;
    }

    public IReadOnlyCollection<LoadedSymbols> GetSymbols()
    {
      using (this.myInternalSymbolsLock.UsingReadLock())
      {
        // Union drops duplicates and keeps internal entries ahead of external ones. The array is a
        // snapshot taken while both read locks are held.
        using (this.myExternalSymbolsLock.UsingReadLock())
          return ((IEnumerable<LoadedSymbols>) this.InternalSymbols.GetSymbols()).Union<LoadedSymbols>((IEnumerable<LoadedSymbols>) this.ExternalSymbols.GetSymbols()).ToArray<LoadedSymbols>();
      }
    }

    public void DisableDecompiledSources()
    {
      using (this.myExternalSymbolsLock.UsingWriteLock())
        this.ExternalSymbols.DecompiledSourcesEnabled = false;
    }

    public void EnableDecompiledSources()
    {
      using (this.myExternalSymbolsLock.UsingWriteLock())
        this.ExternalSymbols.DecompiledSourcesEnabled = true;
    }

    public IManagedSymbolMethod GetMethod(
      uint token,
      SymbolsSourceType symbolsSourceType,
      bool ignoreRestrictions = false)
    {
      // Null when no store matches the source type.
      return this.GetReader(symbolsSourceType)?.GetMethod(token, symbolsSourceType, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(
      ISymbolUrl url,
      SymbolsSourceType symbolsSourceType,
      bool ignoreRestrictions = false)
    {
      return this.GetReader(symbolsSourceType)?.GetDocument(url, symbolsSourceType, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(
      IUserDebugPath userPath,
      SymbolsSourceType symbolsSourceType,
      bool ignoreRestrictions = false)
    {
      return this.GetReader(symbolsSourceType)?.GetDocument(userPath, symbolsSourceType, ignoreRestrictions);
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments() => GetDocuments(SymbolsSourceType.Default);

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(
      SymbolsSourceType symbolsType,
      bool ignoreRestrictions = false)
    {
      // A missing reader gives a shared empty list rather than null.
      return this.GetReader(symbolsType)?.GetDocuments(symbolsType, ignoreRestrictions) ?? EmptyList<IManagedSymbolDocument>.Instance;
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, ISymUnmanagedReader
    {
      ISymbolsReader reader = this.GetReader(symbolsType);
      return reader == null ? default (T) : reader.TryGetUnmanagedReader<T>(symbolsType);
    }

    /// <summary>
    /// A successful load clears the promote flag but, unlike HandleSymbolsUpdate, sends nothing to
    /// the backend.
    /// </summary>
    private OneOf<SymbolsData, SymbolsLoadingFailureReason> HandleSymbolsLoad(
      [NotNull] Func<OneOf<SymbolsData, SymbolsLoadingFailureReason>> func)
    {
      OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingFailureReason = func();
      if (symbolsLoadingFailureReason.IsSuccess)
        this.myPromoteExternalSymbols = false;
      return symbolsLoadingFailureReason;
    }

    private OneOf<SymbolsData, SymbolsLoadingFailureReason> HandleSymbolsUpdate(
      [NotNull] Func<OneOf<SymbolsData, SymbolsLoadingFailureReason>> func)
    {
      OneOf<SymbolsData, SymbolsLoadingFailureReason> symbolsLoadingFailureReason = func();
      if (!symbolsLoadingFailureReason.IsSuccess)
        return symbolsLoadingFailureReason;
      this.myPromoteExternalSymbols = false;
      // Reached only on success, so GetValue has a value to return.
      this.SendSymbolsLoaded(symbolsLoadingFailureReason.GetValue());
      return symbolsLoadingFailureReason;
    }

    /// <summary>Get all readers based on request symbols type</summary>
    /// <returns>Null reader if requested symbols are not loaded.</returns>
    private ISymbolsReader GetReader(SymbolsSourceType symbolsSourceType)
    {
      // The flag is captured once per call, so a concurrent Promote or Demote affects only later
      // lookups.
      SymbolsReaderOptions options = new SymbolsReaderOptions(this.myPromoteExternalSymbols);
      IReadOnlyList<IInnerModuleSymbols> symbolsToRead = this.GetSymbolsToRead(symbolsSourceType, options);
      // Create returns null for an empty list.
      return SymbolsReaderWithLocks.Create(symbolsToRead);
    }

    private void SendSymbolsLoaded([NotNull] SymbolsData symbolsData)
    {
      // Only file-system locations are reported; any other location kind ends here.
      if (!(symbolsData.Symbols is FileSystemSymbolsLocation symbols))
        return;
      var location = symbols.Location;
      TModule myModuleInfo = this.myModuleInfo;
      myModuleInfo.Session.BackendModulesManager.SymbolsAddedForModule((IModuleInfo) this.myModuleInfo, location);
    }

    private void LoadSymbolsFromBackend(FileSystemPath symbolsLocation)
    {
      // An empty path is ignored. Otherwise the external store loads it under its write lock, and
      // the load result is discarded.
      if (symbolsLocation.IsEmpty)
        return;
      using (this.myExternalSymbolsLock.UsingWriteLock())
        this.ExternalSymbols.Load(symbolsLocation);
    }
  }
}
