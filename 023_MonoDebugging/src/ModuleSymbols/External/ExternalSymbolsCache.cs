/*
 * Keeps external debug data in two indexes: by module version id, a store of all debug data
 * received for that module, and by user document path, the debug data whose documents resolve to
 * that path. Lookups filter entries by origin against the requested ExternalSymbolsType flags, so
 * reflector output answers only disassembly requests and original assembly or symbol file data
 * answers only assembled requests. The class has no synchronization of its own, so callers must
 * serialize access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Mono.Debugging.Client;

namespace Mono.Debugging.ModuleSymbols.External
{
  internal class ExternalSymbolsCache
  {
    private IDebuggerSessionInternal myDebuggerSession;
    [NotNull]
    private readonly Dictionary<Guid, SortedDebugDataStorage> myModuleDebugData;
    [NotNull]
    private readonly Dictionary<IUserDebugPath, ExtendedDebugData> myDocumentDebugData;

    public ExternalSymbolsCache([NotNull] IDebuggerSessionInternal session)
    {
      myDebuggerSession = session;
      myModuleDebugData = new Dictionary<Guid, SortedDebugDataStorage>();
      myDocumentDebugData = new Dictionary<IUserDebugPath, ExtendedDebugData>(UserDebugPathEqualityComparer.Instance);
    }

    public ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbolsType symbolsType)
    {
      if (symbolsType == ExternalSymbolsType.None)
        return default;

      if (!myModuleDebugData.TryGetValue(mvid, out var storage))
        return default;

      foreach (var extendedDebugData in storage)
      {
        if (!OriginMatches(extendedDebugData.Origin, symbolsType)) continue;
        var method = extendedDebugData.DebugData.TryGetMethod(new MetadataToken(token));
        if (method == null) continue;

        return new ExternalSymbol<DebugMethod>(method, extendedDebugData);
      }

      return default;
    }

    public ExternalSymbol<DebugDocument>? GetDocument([NotNull] IUserDebugPath userPath,
      ExternalSymbolsType symbolsType)
    {
      if (symbolsType == ExternalSymbolsType.None)
        return default;

      if (!myDocumentDebugData.TryGetValue(userPath, out var extendedDebugData))
        return default;

      if (!OriginMatches(extendedDebugData.Origin, symbolsType))
        return default;

      var symbolModuleInfo = new SymbolModuleInfo(extendedDebugData.AssemblyId.Mvid);
      // Each document URL is turned into a managed symbol URL for this module, and the first one
      // the requested path matches wins; a cached path that matches no document yields nothing.
      var document = extendedDebugData.DebugData.Documents.FirstOrDefault(x => userPath.Match(GetSymbolUrl(x)));
      if (document == null) return default;

      return new ExternalSymbol<DebugDocument>(document, extendedDebugData);

      IManagedSymbolUrl GetSymbolUrl(DebugDocument doc) =>
        myDebuggerSession.PathResolutionManager.CreateManagedSymbolUrlFrom(doc.URL, symbolModuleInfo);
    }

    [CanBeNull]
    public FileSystemPath TryGetModulePath(Guid mvid)
    {
      // Only the document index is searched, so a module whose cached data has no documents gives
      // null.
      return myDocumentDebugData.Values.FirstOrDefault(x => x.AssemblyId.Mvid == mvid)?.AssemblyPath;
    }

    public void Add([NotNull] ExtendedDebugData extendedDebugData)
    {
      AddDebugDataToCache(extendedDebugData);
      AddDocumentsToCache(extendedDebugData);
    }

    public void CleanForMvid(Guid mvid)
    {
      myModuleDebugData.Remove(mvid);

      // Keys are copied to an array first because the dictionary cannot be modified while it is
      // being enumerated.
      var pathsForRemove = myDocumentDebugData.Where(x => x.Value.AssemblyId.Mvid == mvid).Select(x => x.Key)
        .ToArray();

      foreach (var path in pathsForRemove)
      {
        myDocumentDebugData.Remove(path);
      }
    }

    private void AddDocumentsToCache([NotNull] ExtendedDebugData extendedDebugData)
    {
      foreach (var document in extendedDebugData.DebugData.Documents)
      {
        var userPath = myDebuggerSession.PathResolutionManager.CreateUserPathFrom(document.URL);
        // Indexer assignment means a later Add whose document resolves to an existing user path
        // replaces the earlier entry.
        myDocumentDebugData[userPath] = extendedDebugData;
      }
    }

    private void AddDebugDataToCache([NotNull] ExtendedDebugData extendedDebugData)
    {
      myModuleDebugData.GetOrCreateValue(extendedDebugData.AssemblyId.Mvid, () => new SortedDebugDataStorage()).Add(
        extendedDebugData);
    }

    private static bool OriginMatches(DebugDataOrigin origin, ExternalSymbolsType type)
    {
      // With both flags set, either origin group matches; any other origin never matches.
      if (type.HasFlag(ExternalSymbolsType.Disassembly) && origin == DebugDataOrigin.ExternalReflector)
        return true;

      return type.HasFlag(ExternalSymbolsType.Assembled) &&
             (origin == DebugDataOrigin.OriginalAssembly || origin == DebugDataOrigin.OriginalSymbolFile);
    }

    /// <summary>
    /// Splits a module's entries by origin into two sets, each using
    /// ExtendedDebugData.EqualityComparer, so adding equal data again keeps a single copy.
    /// </summary>
    private class SortedDebugDataStorage : IEnumerable<ExtendedDebugData>
    {
      private readonly HashSet<ExtendedDebugData> myDebugDataFromSymbolFiles =
        new HashSet<ExtendedDebugData>(ExtendedDebugData.EqualityComparer);

      private readonly HashSet<ExtendedDebugData> myDecompiledDebugData =
        new HashSet<ExtendedDebugData>(ExtendedDebugData.EqualityComparer);

      public void Add([NotNull] ExtendedDebugData extendedDebugData)
      {
        GetStorage(extendedDebugData.Origin).Add(extendedDebugData);
      }

      public IEnumerator<ExtendedDebugData> GetEnumerator()
      {
        return myDebugDataFromSymbolFiles.Union(myDecompiledDebugData).GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      [NotNull]
      private HashSet<ExtendedDebugData> GetStorage(DebugDataOrigin origin)
      {
        // Every origin other than ExternalReflector goes to the symbol-file set.
        if (origin == DebugDataOrigin.ExternalReflector)
          return myDecompiledDebugData;

        return myDebugDataFromSymbolFiles;
      }
    }
  }
}
