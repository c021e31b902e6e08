/*
 * Caches one parsed metadata module per debuggee module, keyed by the caller's comparer. Each load
 * also goes into a shared MetadataLoader and two assembly resolvers, so later loads can resolve
 * references by name or by folder. GetModuleMetadata tries the cache under a read lock, then
 * builds a missing entry under the write lock, preferring bytes from memory and falling back to
 * the file on disk. Failed or ignored loads are cached as null and are not retried until
 * ClearMetadataForModule removes them. After lifetime termination, GetModuleMetadata and
 * MetadataLoader log an error and return null, and ClearMetadataForModule does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Threading;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Microsoft.Cci;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.Metadata;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Metadata;
using Roslyn.Utilities;

namespace Mono.Debugging.Tools;

// ReSharper disable InconsistentlySynchronizedField
// ReSharper disable InconsistentNaming
public abstract class MetadataStorage<TModule> : IMetadataStorage<TModule> where TModule : class
{
  protected ILogger Logger;
  protected Lifetime Lifetime;

  private readonly IDebuggerSession mySession;
  private readonly Dictionary<TModule, DebuggerModuleMetadata> myMetadata;
  protected readonly AssemblyResolverOnFolders AssemblyResolverOnFolders = new([]);
  protected readonly CachedAssembliesResolverByName AssembliesResolverByName = new();
  private readonly MetadataLoader myLoader;
  
  /// <summary>
  /// Guards myMetadata. Recursion is allowed, so a thread that already holds this lock can acquire
  /// it again.
  /// </summary>
  protected readonly ReaderWriterLockSlim MetadataLock = new(LockRecursionPolicy.SupportsRecursion);

  protected abstract string GetModulePathImpl([NotNull] TModule module);
  protected abstract MetadataToken GetModuleMetadataTokenImpl([NotNull] TModule module);
  /// <summary>
  /// Returning null means no in-memory image is available, and the loader falls back to reading the
  /// module file.
  /// </summary>
  [CanBeNull] protected abstract MetadataHolder GetMetadataFromMemoryImpl([NotNull] TModule module);
  
  public MetadataLoader MetadataLoader {
    get {
      if (!Lifetime.IsAlive) {
        Logger.Error("Called MetadataLoader, but MetadataStorage lifetime already terminated");
        return null;
      }
      return myLoader;
    }
  }

  public MetadataStorage([NotNull] ILogger logger, Lifetime lifetime, [NotNull] IEqualityComparer<TModule> comparer, IDebuggerSession session)
  {
    Logger = logger;
    Lifetime = lifetime;
    mySession = session;
    myMetadata = new Dictionary<TModule, DebuggerModuleMetadata>(comparer);

    // Both resolvers start empty and are filled as modules load, so a later assembly can resolve
    // references to earlier ones.
    var assemblyResolver = new CombiningAssemblyResolver(AssembliesResolverByName, AssemblyResolverOnFolders);
    myLoader = new MetadataLoader(MetadataProviderFactory.DefaultProvider, assemblyResolver);

    // The cache is cleared under the write lock before the lock itself is disposed; disposing it
    // first would make that clear fail.
    lifetime.OnTermination(() =>
    {
      using (MetadataLock.UsingWriteLock())
      {
        myMetadata.Clear();
      }
      myLoader?.Dispose();
      MetadataLock?.Dispose();
    });
  }

  public DebuggerModuleMetadata GetModuleMetadata(TModule module)
  {
    using var cookie = PerfStatCookie.MeasureScope(nameof(GetModuleMetadata));
    // In this symbols mode nothing is loaded or cached at all.
    if (mySession.SymbolsKind == DebugSymbolsKind.DoNotUsePdbOnStackFrame)
    {
      return null;
    }

    if (!Lifetime.IsAlive)
    {
      Logger.Error("Called GetModuleMetadata, but MetadataStorage lifetime already terminated");
      return null;
    }

    using (MetadataLock.UsingReadLock())
    {
      // ReSharper disable once InconsistentlySynchronizedField
      if (myMetadata.TryGetValue(module, out var metadata))
      {
        return metadata;
      }
    }

    // Another thread may have filled the entry between releasing the read lock and taking this
    // one, which is why GetOrCreateMetadataAssembly checks the cache again.
    using (MetadataLock.UsingWriteLock())
    {
      return GetOrCreateMetadataAssembly(module);
    }
  }
 
  public void ClearMetadataForModule(TModule module)
  {
    if (mySession.SymbolsKind == DebugSymbolsKind.DoNotUsePdbOnStackFrame)
    {
      return;
    }

    if (!Lifetime.IsAlive)
    {
      return;
    }
    Logger.Trace($"Clearing metadata for module {GetModulePath(module)}");

    using (MetadataLock.UsingWriteLock())
    {
      // The cache entry is dropped first, so a throwing subclass hook cannot leave a stale entry
      // behind.
      ClearMetadata(module);
      try
      {
        ClearMetadataImpl(module);
      }
      catch (Exception e)
      {
        Logger.Error(e, $"Failed to call {nameof(ClearMetadataImpl)}");
      }
    }
  }

  private void ClearMetadata(TModule module)
  {
    // A cached entry can be null after a failed load, so the loader is only asked to unregister
    // when a real assembly exists.
    if (myMetadata.TryGetValue(module, out var m) && m is not null)
    {
      myLoader.RemoveAssemblyById(m.MetadataAssembly.Id);
    }

    myMetadata.Remove(module);
  }

  [CanBeNull]
  protected DebuggerModuleMetadata GetOrCreateMetadataAssembly(TModule module)
  {
    MetadataLock.AssertCanWrite();

    if (myMetadata.TryGetValue(module, out var cachedMetadataAssembly))
    {
      return cachedMetadataAssembly;
    }

    Logger.Trace($"Metadata for module {GetModulePath(module)} not found in cache. Trying to create");
    // A null result is stored as well, so a module that failed is not reloaded on every request.
    cachedMetadataAssembly = GetMetadataAssembly(module);
    myMetadata[module] = cachedMetadataAssembly;
    return cachedMetadataAssembly;
  }

  [CanBeNull]
  private DebuggerModuleMetadata GetMetadataAssembly(TModule module)
  {
    string modulePath = null;
    try
    {
      if (IsIgnoredModule(module))
      {
        return null;
      }

      modulePath = GetModulePath(module);
      // GetModulePath yields an empty string on failure; the parsed path is then not a valid file,
      // and only the in-memory source can succeed.
      var path = FileSystemPath.TryParse(modulePath);

      var accessHolder = GetMetadataAccessAndBytes(module, path);
      if (accessHolder is not null)
      {
        // For a file on disk, the location points at the file and its folder joins the resolver.
        // Otherwise the location builds a new MemoryStream over the held bytes each time it is
        // opened.
        var isRealFile = path.IsValidAndExistFile();
        IAssemblyLocation location = isRealFile
          ? new AssemblyLocation(path.ToVirtualFileSystemPath())
          : new StreamAssemblyLocation(() => new MemoryStream(accessHolder.Metadata.Bytes), modulePath);
        
        if (isRealFile) AssemblyResolverOnFolders.AddPath(path.Directory.ToVirtualFileSystemPath());

        var moduleToken = GetModuleToken(module);
        
        // The filter accepts every module, and raiseExceptions makes load errors reach the catch
        // below, which returns null.
        var loadedModule = myLoader.LoadAssemblyModule(null, accessHolder.Access, moduleToken, info => true ,raiseExceptions: true) as IMetadataAssemblyInternals;

        if (loadedModule.AssemblyName != null)
        {
          // Registering by name lets other assemblies referencing this one resolve to the same
          // metadata access.
          AssembliesResolverByName.AddAssembly(loadedModule.AssemblyName, accessHolder.Access);
        }

        var metadata = accessHolder.Metadata;
        // The access is disposed with the storage lifetime, not when the module's entry is
        // cleared.
        Lifetime.AddDispose(accessHolder.Access);
        return new DebuggerModuleMetadata(loadedModule, metadata.Bytes, metadata.IsFullAssembly, location, path.IsValidAndExistFile() ? path : null);
      }
    }
    catch (Exception e)
    {
      Logger.Error(e, $"Failed to read metadata of module {modulePath ?? "unknown"}");
    }

    return null;
  }
  

  private MetadataAccessHolder GetMetadataAccessAndBytes(TModule module, FileSystemPath path)
  {
    try
    {
      // A null result from memory also falls through to the file; only an exception is logged as a
      // warning.
      return GetMetadataAccessFromMemory(module) ?? TryReadMetadata(path);
    }
    catch (Exception e)
    {
      Logger.Warn(e, ExceptionOrigin.ExternalDependency, $"Failed to read metadata of module {path} from memory via IMetaDataTables2. Falling back to reading from file");
      return TryReadMetadata(path);
    }
  }

  private static MetadataAccessHolder TryReadMetadata(FileSystemPath path)
  {
    // Returns null when the file is missing or the provider cannot open it. File bytes are always
    // marked as a full assembly, unlike in-memory bytes, whose flag comes from the subclass.
    if (!path.IsValidAndExistFile()) return null;
    var access = MetadataProviderFactory.DefaultProvider.TryGetFromAssemblyLocation(new AssemblyLocation(path.ToVirtualFileSystemPath()));
    if (access is null) return null;
    
    var metadata = new MetadataHolder(path.ReadAllBytes(), true);
    return new MetadataAccessHolder(access, metadata);
  }

  private MetadataAccessHolder GetMetadataAccessFromMemory(TModule module)
  {
    var holder = GetMetadataFromMemoryImpl(module);
    if (holder == null)
    {
      return null;
    }

    return new MetadataAccessHolder(ILReaderMetadataAccess.FromBytes(holder.Bytes), holder);
  }

  /// <summary>
  /// Exceptions from the subclass are logged, and the empty-string fallback keeps log messages and
  /// IsIgnoredModule working on a non-null path.
  /// </summary>
  private string GetModulePath(TModule module) => Logger.Catch(() => GetModulePathImpl(module), ExceptionOrigin.Program) ?? string.Empty;

  private MetadataToken GetModuleToken(TModule module) => Logger.Catch(() => GetModuleMetadataTokenImpl(module), ExceptionOrigin.Program);

  protected virtual bool IsIgnoredModule(TModule module)
  {
    // Modules whose path contains this marker get no metadata and are cached as null.
    return GetModulePath(module).Contains("___GeneratedEvaluationAssembly___");
  }

  /// <summary>
  /// Runs under the write lock after the cache entry is removed; any exception it throws is logged
  /// and swallowed by ClearMetadataForModule.
  /// </summary>
  protected virtual void ClearMetadataImpl([NotNull] TModule module)
  {
  }

  
}
// ReSharper restore InconsistentlySynchronizedField
// ReSharper restore InconsistentNaming
