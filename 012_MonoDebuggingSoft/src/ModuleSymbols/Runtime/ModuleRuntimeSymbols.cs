/*
 * Supplies source documents for a module from what the running VM reports about its types and
 * methods, not from a PDB. A document lookup collects methods of the module's types under the
 * requested short name whose source file matches the path, refreshing the types from the VM first
 * when runtime symbols are requested. It then builds a document from the first collected method
 * whose first location matches. Lookup by token, document listing, unmanaged readers and locking
 * are not provided here and return null, empty or default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Threading;
using Microsoft.DiaSymReader;
using Mono.Debugger.Soft;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.SoftDebuggerManagedSymbols;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.ModuleSymbols.Runtime
{
  public class ModuleRuntimeSymbols : IInnerModuleSymbols
  {
    private SoftDebuggerModuleInfo myModuleInfo;

    public ModuleRuntimeSymbols(SoftDebuggerModuleInfo moduleInfo)
    {
      myModuleInfo = moduleInfo;
    }

    [NotNull]
    private SoftDebuggerSession Session => myModuleInfo.Session;

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return null;
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url, SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      // The path test is applied twice: to each method's SourceFile here, then to the chosen
      // method's first Location, so both have to match.
      var methods = GetMethods(url.ShortName, ShouldUpdateTypes(symbolsType),
        method => method.SourceFile != null && url.Match(method.SourceFile));

      return GetDocumentFromMethods(methods, location => location.SourceFile != null && url.Match(location.SourceFile));
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath, SymbolsSourceType symbolsType,
      bool ignoreRestrictions)
    {
      var methods = GetMethods(userPath.ShortName, ShouldUpdateTypes(symbolsType),
        method => method.SourceFile != null && userPath.Match(method.SourceFile));

      return GetDocumentFromMethods(methods,
        location => location.SourceFile != null && userPath.Match(location.SourceFile));
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments(SymbolsSourceType symbolsType, bool ignoreRestrictions)
    {
      return Array.Empty<IManagedSymbolDocument>();
    }

    public T TryGetUnmanagedReader<T>(SymbolsSourceType symbolsType) where T : class, ISymUnmanagedReader
    {
      return default;
    }

    public IReaderWriterLock GetLock()
    {
      return null;
    }

    /// <summary>
    /// The type update runs before the module's types for the short name are read, so the read sees
    /// its result; nothing matching gives an empty array, not null.
    /// </summary>
    [NotNull]
    private MethodMirror[] GetMethods(ShortName shortName, bool shouldUpdateTypes, Func<MethodMirror, bool> match)
    {
      if (shouldUpdateTypes)
        TypeMirrorUtil.UpdateTypesForPath(Session, shortName);

      return myModuleInfo.GetTypes(shortName)
        .SelectMany(x => x.GetMethods().Where(match))
        .ToArray();
    }

    /// <summary>
    /// Methods without a source file are skipped, and a failed location match only moves on to the
    /// next method. The document gets the matched method's file and location hash but the whole
    /// methods array, not just that method. Returns null for an empty array or when nothing
    /// matches.
    /// </summary>
    [CanBeNull]
    private IManagedSymbolDocument GetDocumentFromMethods(MethodMirror[] methods, Func<Location, bool> match)
    {
      foreach (var method in methods)
      {
        var sourceFile = method.SourceFile;
        if (sourceFile == null)
          continue;

        var location = method.Locations.FirstOrDefault();
        if (location != null && match(location))
          return new SoftDebuggerManagedSymbolDocument(sourceFile, location.SourceFileHash, methods,
            Session);
      }

      return null;
    }

    private static bool ShouldUpdateTypes(SymbolsSourceType symbolsType)
    {
      // Type updates happen only when SoftDebuggerRuntime is among the requested sources.
      return symbolsType.Has(SymbolsSourceType.SoftDebuggerRuntime);
    }
  }
}
