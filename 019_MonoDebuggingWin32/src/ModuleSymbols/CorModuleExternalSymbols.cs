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
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.ModuleSymbols
{
  /// <summary>
  /// The symbols found elsewhere than next to the module's file, shared by the modules of one version id. With
  /// only the modules' files to debug (<see cref="DebugSymbolsKind.DllOnly"/>) none are loaded, and none from a
  /// vendor or NuGet are read.
  /// </summary>
  public class CorModuleExternalSymbols : IModuleExternalSymbols
  {
    [NotNull] private readonly CorModuleInfo myModuleInfo;
    [NotNull] private readonly IModulesExternalSymbols mySymbols;

    public CorModuleExternalSymbols([NotNull] CorModuleInfo moduleInfo)
    {
      myModuleInfo = moduleInfo;
      mySymbols = moduleInfo.Session.ModulesExternalSymbolsProvider.GetOrCreateSymbolsFor(moduleInfo.Mvid);
    }

    private bool DllOnly => myModuleInfo.Session.SymbolsKind == DebugSymbolsKind.DllOnly;

    public IReaderWriterLock GetLock() => mySymbols.GetLock();

    public ISignal<Unit> Changed => mySymbols.Changed;

    public OneOf<FileSystemPath, SymbolsLoadingFailureReason> Load(bool shouldDownloadPdb) =>
      DllOnly ? SymbolsLoadingFailureReason.DisabledDebugSymbolsKind : mySymbols.Load(shouldDownloadPdb);

    public void Load(FileSystemPath pathToPdb)
    {
      if (!DllOnly)
        mySymbols.Load(pathToPdb);
    }

    public bool DecompiledSourcesEnabled
    {
      get => mySymbols.DecompiledSourcesEnabled();
      set => mySymbols.ToggleDecompiledSymbols(value);
    }

    public IReadOnlyCollection<LoadedSymbols> GetSymbols() => mySymbols.GetSymbols();

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions) =>
      GetSymbolsToRead(symbolsType) is { } symbols ? mySymbols.GetMethod(myModuleInfo.Lifetime, token, symbols, ignoreRestrictions) : null;

    public IManagedSymbolDocument GetDocument(ISymbolUrl url, SymbolsSourceType symbolsType, bool ignoreRestrictions) =>
      GetSymbolsToRead(symbolsType) is { } symbols ? mySymbols.GetDocument(myModuleInfo.Lifetime, url, symbols, ignoreRestrictions) : null;

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath, SymbolsSourceType symbolsType, bool ignoreRestrictions) =>
      GetSymbolsToRead(symbolsType) is { } symbols ? mySymbols.GetDocument(myModuleInfo.Lifetime, userPath, symbols, ignoreRestrictions) : null;

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions) =>
      GetSymbolsToRead(symbolsType) is { } symbols
        ? mySymbols.GetDocuments(myModuleInfo.Lifetime, symbols, ignoreRestrictions)
        : Array.Empty<IManagedSymbolDocument>();

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, ISymUnmanagedReader =>
      GetSymbolsToRead(symbolsType) is { } symbols ? mySymbols.TryGetUnmanagedReader<T>(symbols) : default;

    private ExternalSymbols? GetSymbolsToRead(SymbolsSourceType symbolsSourceType) =>
      symbolsSourceType.ExtractExternalSymbols() is { } symbols && DllOnly
        ? symbols & ~(ExternalSymbols.VendorProvidedSymbols | ExternalSymbols.NuGetOrg)
        : symbolsSourceType.ExtractExternalSymbols();
  }
}
