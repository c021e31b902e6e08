/*
 * Template base for symbol readers. Its public entry points wrap abstract Impl methods, so
 * exceptions are logged and turned into null or empty results. Methods are cached by metadata
 * token and documents by user debug path, in concurrent dictionaries. Both caches are cleared
 * whenever the path resolution manager reports updated resolvers. User paths are mapped to symbol
 * URLs by a resolver built once from the constructor's URLs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.EnC;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.DiaSymReader;

namespace Debugger.Common.ManagedSymbols
{
  public abstract class ManagedSymbolReaderBase : IManagedSymbolReader
  {
    #region Properties

    public ILogger Logger { get; }

    public SymbolsType SymbolsType { get; }

    public IPathResolutionManager PathResolutionManager { get; }

    public ISymbolModuleInfo ModuleInfo { get; }

    protected Lifetime Lifetime { get; }

    #endregion

    #region Implementation fields

    /// <summary>
    /// This cache holds null entries too: a GetMethodImpl call that fails or returns null is cached
    /// and returned until the next Reset.
    /// </summary>
    private readonly ConcurrentDictionary<uint, IManagedSymbolMethod> myMethods;
    /// <summary>
    /// Keyed with UserDebugPathEqualityComparer, so paths that comparer treats as equal share one
    /// entry. Paths that cannot be resolved are cached as null.
    /// </summary>
    private readonly ConcurrentDictionary<IUserDebugPath, IManagedSymbolDocument> myPathToDocument;
    private readonly IUserPathToSymbolResolver myUserPathToSymbolResolver;

    #endregion

    protected ManagedSymbolReaderBase(ILogger logger, [NotNull] IEnumerable<string> urls, [NotNull] IPathResolutionManager pathResolutionManager, ISymbolModuleInfo moduleInfo, Lifetime lifetime, SymbolsType symbolsType)
    {
      Lifetime = lifetime;
      SymbolsType = symbolsType;
      Logger = logger;
      myPathToDocument = new ConcurrentDictionary<IUserDebugPath, IManagedSymbolDocument>(UserDebugPathEqualityComparer.Instance);
      // Each source URL is turned into a symbol URL for this module before the resolver is built.
      // Reset does not rebuild the resolver.
      myUserPathToSymbolResolver = pathResolutionManager.CreateUserPathToSymbolResolver(lifetime, urls.Select(url => pathResolutionManager.CreateManagedSymbolUrlFrom(url, moduleInfo)));
      PathResolutionManager = pathResolutionManager;
      ModuleInfo = moduleInfo;
      myMethods = new ConcurrentDictionary<uint, IManagedSymbolMethod>();

      if (Logger.IsTraceEnabled())
      {
        var originPaths = urls.Join("\n");
        Logger.Trace($"Origin paths in symbol reader: \n{originPaths}\n");
      }

      // The subscription ends with the lifetime, so Reset is not called after the lifetime
      // terminates.
      pathResolutionManager.ResolversUpdated.Advise(lifetime, _ =>
      {
        Reset();
      });
    }

    /// <summary>
    /// Only drops cached results. The next GetMethod or GetDocument call recomputes them through
    /// the Impl methods.
    /// </summary>
    protected virtual void Reset()
    {
      myMethods.Clear();
      myPathToDocument.Clear();
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments()
    {
      try
      {
        return GetDocumentsImpl();
      }
      catch (Exception e)
      {
        Logger.Error(e, "Failed to get documents");
        return EmptyList<IManagedSymbolDocument>.Instance;
      }
    }

    public T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader
    {
      try
      {
        return TryGetUnmanagedReaderImpl<T>();
      }
      catch (Exception e)
      {
        Logger.Error(e, "Failed to get SymUnmanagedReader for reader");
      }

      return null;
    }

    public IManagedSymbolMethod GetMethod(uint token)
    {
      // Under concurrent calls for one token, GetOrAdd may run the factory more than once, but
      // only one result is stored.
      return myMethods.GetOrAdd(token, arg => CallSafe(GetMethodImpl, arg, nameof(GetMethodImpl)));
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url)
    {
      // Unlike the user-path overload, lookups by symbol URL are not cached.
      return GetDocumentInternal(url);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath)
    {
      return myPathToDocument.GetOrAdd(userPath, GetDocumentNoCache);
    }

    private IManagedSymbolDocument GetDocumentNoCache(IUserDebugPath userPath)
    {
      var url = myUserPathToSymbolResolver.TryResolve(userPath);
      if (url == null)
      {
        return null;
      }

      return GetDocumentInternal(url);
    }

    private IManagedSymbolDocument GetDocumentInternal(ISymbolUrl url)
    {
      return CallSafe(GetDocumentImpl, url, nameof(GetDocumentImpl));
    }

    /// <summary>
    /// Catches any exception from func, logs it under id and returns defaultValue, which is
    /// default(TOut) unless a value is given.
    /// </summary>
    protected TOut CallSafe<[CanBeNull] TIn, [CanBeNull] TOut>(Func<TIn, TOut> func, TIn arg, [NotNull] string id, TOut defaultValue = default)
    {
      try
      {
        return func(arg);
      }
      catch (Exception e)
      {
        Logger.Error(e, $"Failed to call {id} method");
      }
      return defaultValue;
    }

    public abstract bool TryUpdateReader(EnCDelta enCDelta);

    protected abstract IManagedSymbolDocument GetDocumentImpl([NotNull] ISymbolUrl url);

    protected abstract IManagedSymbolMethod GetMethodImpl(uint token);

    protected abstract IReadOnlyList<IManagedSymbolDocument> GetDocumentsImpl();

    protected abstract T TryGetUnmanagedReaderImpl<T>() where T : ISymUnmanagedReader;
  }
}
