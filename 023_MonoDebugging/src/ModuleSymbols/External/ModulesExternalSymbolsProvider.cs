/*
 * Keeps one external-symbols holder per module version id in a concurrent map, created on first
 * request, so every caller asking for an id gets the same holder. Each holder loads PDBs, either
 * found by the backend or given as a path. It keeps the created readers in a locked list and
 * records each loaded file in a set that signals changes. Lookups by token, document url, user
 * path or unmanaged reader ask the readers in load order and return the first non-null answer. The
 * lifetime, symbols-kind and restriction arguments are not consulted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.Location.Utils;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Threading;
using Microsoft.DiaSymReader;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.ModuleSymbols.Internal;

namespace Mono.Debugging.ModuleSymbols.External
{
  /// <summary>
  /// The symbols of the session's modules that come from elsewhere than the module itself (a PDB the backend found or
  /// the user picked), one set per module version id, shared by the modules with that id.
  /// </summary>
  [DebuggerSessionComponent]
  public class ModulesExternalSymbolsProvider : IModulesExternalSymbolsProvider
  {
    private readonly ConcurrentDictionary<Guid, ModulesExternalSymbols> mySymbols = new();
    private readonly IDebuggerSessionInternal mySession;

    public ModulesExternalSymbolsProvider(IDebuggerSessionInternal session) => mySession = session;

    /// <summary>
    /// Under a race GetOrAdd may run the factory more than once, but only one holder is stored and
    /// returned to every caller.
    /// </summary>
    public IModulesExternalSymbols GetOrCreateSymbolsFor(Guid mvid) => mySymbols.GetOrAdd(mvid, id => new ModulesExternalSymbols(id, mySession));

    private sealed class ModulesExternalSymbols : IModulesExternalSymbols
    {
      private readonly IDebuggerSessionInternal mySession;
      private readonly SymbolsLock myLock;
      private readonly ExternalSymbolsSet mySet = new();
      /// <summary>
      /// Written only under its own lock; queries work on a copy taken by Readers(), so a
      /// concurrent Load does not disturb their iteration.
      /// </summary>
      private readonly List<IManagedSymbolReader> myReaders = new();

      public ModulesExternalSymbols(Guid mvid, IDebuggerSessionInternal session)
      {
        Mvid = mvid;
        mySession = session;
        myLock = new SymbolsLock(session);
      }

      public Guid Mvid { get; }

      public IReaderWriterLock GetLock() => myLock;

      public bool DecompiledSourcesEnabled() => mySet.DecompiledSymbolsEnabled();

      public void ToggleDecompiledSymbols(bool enable) => mySet.SetDecompiledSymbolsEnabled(enable);

      public IReadOnlyCollection<LoadedSymbols> GetSymbols() => mySet.UsedSymbols;

      /// <summary>The backend looks the module's PDB up (and downloads it when allowed); the one it finds is loaded.</summary>
      public OneOf<FileSystemPath, SymbolsLoadingFailureReason> Load(bool shouldDownloadPdb)
      {
        // A failure result is returned unchanged and nothing is loaded; on success the found path
        // goes through Load(path) before the same result is returned.
        var found = mySession.BackendModulesManager.LoadSymbols(Mvid, shouldDownloadPdb);
        if (found.IsSuccess)
          Load(found.GetValue());
        return found;
      }

      public void Load(FileSystemPath pathToPdb)
      {
        var symbols = mySession.SymbolReaderFactory.CreateManagedSymbolReader(mySession.Lifetime,
          new SymbolsInfo(pathToPdb.ToSymbolsLocation(), null, DebugSymbolsKind.Io), true, new SymbolModuleInfo(Mvid));
        // An unreadable PDB leaves no reader and no entry in the set.
        if (!symbols.IsSuccess)
          return;
        lock (myReaders)
          myReaders.Add(symbols.GetValue().Reader);
        // The set is updated after the reader is stored and marks the data as original.
        mySet.Add(new LoadedSymbols(pathToPdb, DebugDataOrigin.ORIGINAL));
      }

      public IManagedSymbolMethod GetMethod(Lifetime lifetime, uint token, ExternalSymbols symbolsType, bool ignoreRestrictions) =>
        Readers().Select(reader => reader.GetMethod(token)).FirstOrDefault(method => method != null);

      public IManagedSymbolDocument GetDocument(Lifetime lifetime, ISymbolUrl url, ExternalSymbols symbolsType, bool ignoreRestrictions) =>
        Readers().Select(reader => reader.GetDocument(url)).FirstOrDefault(document => document != null);

      public IManagedSymbolDocument GetDocument(Lifetime lifetime, IUserDebugPath userPath, ExternalSymbols symbolsType, bool ignoreRestrictions) =>
        Readers().Select(reader => reader.GetDocument(userPath)).FirstOrDefault(document => document != null);

      /// <summary>
      /// Documents of all readers are concatenated, and duplicates are kept.
      /// </summary>
      public IReadOnlyList<IManagedSymbolDocument> GetDocuments(Lifetime lifetime, ExternalSymbols symbolsType, bool ignoreRestrictions) =>
        Readers().SelectMany(reader => reader.GetDocuments()).ToArray();

      public T TryGetUnmanagedReader<T>(ExternalSymbols symbolsType) where T : class, ISymUnmanagedReader =>
        Readers().Select(reader => reader.TryGetUnmanagedReader<T>()).FirstOrDefault(reader => reader != null);

      public ISignal<Unit> Changed => mySet.Changed;

      private IManagedSymbolReader[] Readers()
      {
        // Copies the list under the lock so the callers can enumerate the copy without holding it.
        lock (myReaders)
          return myReaders.ToArray();
      }
    }
  }
}
