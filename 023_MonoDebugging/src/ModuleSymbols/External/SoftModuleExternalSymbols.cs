/*
 * Gives one module access to symbols from external sources by delegating to the session-wide
 * external-symbols store for its MVID. Every query first turns the requested source type into a
 * set of external sources; with none, it returns null, empty or default without touching the
 * store. When the session's symbols kind is DllOnly, loading is refused and vendor-provided,
 * NuGet.org and index sources are masked out of each query; other kinds pass the set through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Threading;
using Microsoft.DiaSymReader;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;

namespace Mono.Debugging.ModuleSymbols.External
{
  public class SoftModuleExternalSymbols : IModuleExternalSymbols
  {
    [NotNull] private readonly IModuleInfo myModuleInfo;

    [NotNull] private readonly IModulesExternalSymbols mySymbols;

    /// <summary>
    /// Read from the session on each use, so a change of kind affects later calls on an existing
    /// instance.
    /// </summary>
    private DebugSymbolsKind SymbolsKind => myModuleInfo.Session.SymbolsKind;

    public SoftModuleExternalSymbols([NotNull] IModuleInfo moduleInfo)
    {
      myModuleInfo = moduleInfo;
      // The store is fetched once per instance, keyed by the module's MVID.
      mySymbols = moduleInfo.Session.ModulesExternalSymbolsProvider.GetOrCreateSymbolsFor(moduleInfo.Mvid);
    }

    public IReaderWriterLock GetLock()
    {
      return mySymbols.GetLock();
    }

    public ISignal<Unit> Changed => mySymbols.Changed;

    public OneOf<FileSystemPath, SymbolsLoadingFailureReason> Load(bool shouldDownloadPdb)
    {
      // Under DllOnly, loading returns a DisabledDebugSymbolsKind failure instead of a path,
      // whatever shouldDownloadPdb is.
      if (SymbolsKind == DebugSymbolsKind.DllOnly)
        return SymbolsLoadingFailureReason.DisabledDebugSymbolsKind;

      return mySymbols.Load(shouldDownloadPdb);
    }

    public void Load(FileSystemPath pathToPdb)
    {
      // Under DllOnly, loading from an explicit path does nothing and gives the caller no signal.
      if (SymbolsKind == DebugSymbolsKind.DllOnly)
        return;

      mySymbols.Load(pathToPdb);
    }

    public bool DecompiledSourcesEnabled
    {
      get => mySymbols.DecompiledSourcesEnabled();
      set => mySymbols.ToggleDecompiledSymbols(value);
    }

    public IReadOnlyCollection<LoadedSymbols> GetSymbols()
    {
      return mySymbols.GetSymbols();
    }

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      var externalSymbols = GetSymbolsToRead(symbolsType);
      if (externalSymbols == null)
        return null;

      // Each lookup passes the module's lifetime along with the token and the filtered source set.
      return mySymbols.GetMethod(myModuleInfo.Lifetime, token, externalSymbols.Value, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      var externalSymbols = GetSymbolsToRead(symbolsType);
      if (externalSymbols == null)
        return null;

      return mySymbols.GetDocument(myModuleInfo.Lifetime, url, externalSymbols.Value, ignoreRestrictions);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath, SymbolsSourceType symbolsType,
      bool ignoreRestrictions)
    {
      var externalSymbols = GetSymbolsToRead(symbolsType);
      if (externalSymbols == null)
        return null;

      return mySymbols.GetDocument(myModuleInfo.Lifetime, userPath, externalSymbols.Value, ignoreRestrictions);
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      var externalSymbols = GetSymbolsToRead(symbolsType);
      if (externalSymbols == null)
        return Array.Empty<IManagedSymbolDocument>();

      return mySymbols.GetDocuments(myModuleInfo.Lifetime, externalSymbols.Value, ignoreRestrictions);
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, ISymUnmanagedReader
    {
      var externalSymbols = GetSymbolsToRead(symbolsType);
      if (externalSymbols == null)
        return default;

      return mySymbols.TryGetUnmanagedReader<T>(externalSymbols.Value);
    }

    /// <summary>
    /// Null only when the source type has no external part; otherwise the extracted set after
    /// OverrideSymbols.
    /// </summary>
    private ExternalSymbols? GetSymbolsToRead(SymbolsSourceType symbolsSourceType)
    {
      var externalSymbols = symbolsSourceType.ExtractExternalSymbols();
      if (externalSymbols == null)
        return null;

      return OverrideSymbols(externalSymbols.Value);
    }

    private ExternalSymbols OverrideSymbols(ExternalSymbols symbols)
    {
      // Clears just those three bits: a request made only of VendorProvidedSymbols and NuGetOrg
      // becomes an empty set, which is still passed to the store rather than turned into null.
      if (SymbolsKind == DebugSymbolsKind.DllOnly)
        return symbols &
               ~(ExternalSymbols.VendorProvidedSymbols | ExternalSymbols.NuGetOrg | ExternalSymbols.Index);

      return symbols;
    }
  }
}
