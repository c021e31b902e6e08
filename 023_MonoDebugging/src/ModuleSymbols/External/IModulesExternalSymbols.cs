/*
 * External symbols for one module, keyed by Mvid, covering loading, lookup and change
 * notification. Load either searches, optionally downloading, and returns the found path or a
 * failure reason, or takes an explicit path. Method and document lookups then take a Lifetime, the
 * symbols type and a flag that ignores restrictions.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Threading;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols.External
{
  public interface IModulesExternalSymbols
  {
    Guid Mvid { get; }
    IReaderWriterLock GetLock();
    bool DecompiledSourcesEnabled();
    void ToggleDecompiledSymbols(bool enable);

    [NotNull]
    IReadOnlyCollection<LoadedSymbols> GetSymbols();
    
    OneOf<FileSystemPath, SymbolsLoadingFailureReason> Load(bool shouldDownloadPdb);

    void Load(FileSystemPath pathToPdb);

    IManagedSymbolMethod GetMethod(Lifetime lifetime, uint token, ExternalSymbols symbolsType, bool ignoreRestrictions);

    /// <summary>
    /// The two GetDocument overloads find a document either by a symbol URL or by a user debug
    /// path.
    /// </summary>
    IManagedSymbolDocument GetDocument(Lifetime lifetime,
                             [NotNull] ISymbolUrl url,
                             ExternalSymbols symbolsType,
                             bool ignoreRestrictions);


    IManagedSymbolDocument GetDocument(Lifetime lifetime,
                             [NotNull] IUserDebugPath userPath,
                             ExternalSymbols symbolsType,
                             bool ignoreRestrictions);

    IReadOnlyList<IManagedSymbolDocument> GetDocuments(Lifetime lifetime, ExternalSymbols symbolsType, bool ignoreRestrictions);
    
    /// <summary>
    /// This may return null; T must be a class that implements ISymUnmanagedReader.
    /// </summary>
    [CanBeNull]
    T TryGetUnmanagedReader<T>(ExternalSymbols symbolsType) where T : class, ISymUnmanagedReader;

    ISignal<Unit> Changed { get; }
  }
}
