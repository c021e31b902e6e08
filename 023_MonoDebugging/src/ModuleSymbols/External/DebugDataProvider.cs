/*
 * Resolves debug methods and documents of modules from external symbols, asking a cache first and,
 * on a miss, the host's ITypeDebugInfoProvider, whose results are then stored in the cache for
 * later lookups. The requested ExternalSymbols flags are mapped twice: one mapping picks which
 * cached origins may answer, the other picks what kind of data the host is asked for. A
 * ReaderWriterLockSlim guards every cache access, with reads under a read lock and inserts and
 * removals under a write lock, while the host request itself runs outside the lock. Host failures
 * are logged and surfaced as an error notification on the debugger session.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.ModuleSymbols.External
{
  [DebuggerSessionComponent]
  internal class DebugDataProvider : IDebugDataProvider
  {
    [NotNull]
    private readonly ITypeDebugInfoProvider myProvider;

    [NotNull]
    private readonly IDebuggerSessionInternal mySession;

    [NotNull]
    private readonly ExternalSymbolsCache myCache;

    /// <summary>
    /// Guards myCache, which has no synchronization of its own; it is held only around cache calls,
    /// so a slow host request does not block cache readers.
    /// </summary>
    [NotNull]
    private readonly ReaderWriterLockSlim myLock = new ReaderWriterLockSlim();

    [NotNull]
    private ILogger Logger { get; }

    public DebugDataProvider(Lifetime lifetime, [NotNull] ILogger logger,
      [NotNull] ITypeDebugInfoProvider provider,
      [NotNull] IDebuggerSessionInternal session)
    {
      Logger = logger;
      myProvider = provider;
      // The cache gets the session so it can use its path resolution manager to turn document URLs
      // into user paths.
      myCache = new ExternalSymbolsCache(session);
      mySession = session;
    }

    public ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbols symbolsType)
    {
      // A cache hit returns at once and skips the host request entirely.
      var cachedMethod = GetMethodFromCache(mvid, token, symbolsType);
      if (cachedMethod != null)
      {
        ourLog.Trace($"GetMethod {mvid} {token} {symbolsType} from cache: {cachedMethod.QuoteIfNeeded()}");
        return cachedMethod;
      }

      // On a miss the host is queried, and whatever data it returns is cached before the method is
      // extracted.
      var methodFromHost = GetMethodFromHost(mvid, token, symbolsType);
      ourLog.Trace($"GetMethod {mvid} {token} {symbolsType} from host: {methodFromHost.QuoteIfNeeded()}");
      return methodFromHost;
    }

    public ExternalSymbol<DebugDocument>? GetDocument([NotNull] IUserDebugPath path, ExternalSymbols symbolsType)
    {
      var cachedDocument = GetDocumentFromCache(path, symbolsType);
      if (cachedDocument == null)
      {
        // Unlike GetMethod, this path writes no trace entries.
        return GetDocumentFromHost(path, symbolsType);
      }

      return cachedDocument;
    }

    public FileSystemPath TryGetModulePath(Guid mvid)
    {
      using (myLock.UsingReadLock())
      {
        return myCache.TryGetModulePath(mvid);
      }
    }

    public void CleanCacheForMvid(Guid mvid)
    {
      using (myLock.UsingWriteLock())
      {
        myCache.CleanForMvid(mvid);
      }
    }

    [CanBeNull]
    private ExternalSymbol<DebugMethod>? GetMethodFromCache(Guid mvid, uint token, ExternalSymbols symbolsType)
    {
      var type = GetSymbolsForCache(symbolsType);
      using (myLock.UsingReadLock())
      {
        return myCache.GetMethod(mvid, token, type);
      }
    }

    [CanBeNull]
    private ExternalSymbol<DebugMethod>? GetMethodFromHost(Guid mvid, uint token, ExternalSymbols symbolsType)
    {
      var type = GetSymbolsForHost(symbolsType);

      if (type == 0) return default;
      var taskResult = myProvider.GetTypeDebugInfoFromToken(mvid, token, type);
      ExtendedDebugData? debugData;
      using (ourLog.PerformanceCookie("GetMethodFromHost"))
      {
        // The error callback logs the exception and raises a session notification naming the
        // token; when no debug data comes back, nothing is cached and the lookup yields nothing.
        debugData = TaskHelper.GetTaskResult(taskResult,
          ex => { NotifyAboutError(ex, $"Could not get debug data for token {token}"); });
        ourLog.Trace($"DebugData: {debugData.QuoteIfNeeded()}");
      }

      if (debugData == null) return default;

      // The whole returned debug data is cached before the method lookup, so its other methods and
      // documents are served from the cache later, even when this token is not found in it.
      AddToCache(debugData);

      var method = debugData.DebugData.TryGetMethod(new MetadataToken(token));
      if (method == null) return default;

      return new ExternalSymbol<DebugMethod>(method, debugData);
    }

    private ExternalSymbol<DebugDocument>? GetDocumentFromCache([NotNull] IUserDebugPath userPath, ExternalSymbols symbolsType)
    {
      var type = GetSymbolsForCache(symbolsType);
      using (myLock.UsingReadLock())
      {
        return myCache.GetDocument(userPath, type);
      }
    }

    [CanBeNull]
    private ExternalSymbol<DebugDocument>? GetDocumentFromHost([NotNull] IUserDebugPath userPath, ExternalSymbols symbolsType)
    {
      var type = GetSymbolsForHost(symbolsType);

      if (type == 0) return default;
      var task = myProvider.GetTypeDebugInfoFromDocument(userPath, type);
      var debugData = TaskHelper.GetTaskResult(task,
        ex => { NotifyAboutError(ex, $"Unable to get debug data for path {userPath}"); });
      if (debugData == null) return default;

      AddToCache(debugData);
      
      // Here the document is matched by the user path converted to a file system path, whereas the
      // cache matches documents through managed symbol URLs.
      var document = debugData.DebugData.TryGetDocument(userPath.Path.ToFileSystemPath());
      if (document == null) return default;

      return new ExternalSymbol<DebugDocument>(document, debugData);
    }

    private void NotifyAboutError([NotNull] Exception ex, [NotNull] string message = "Could not get symbols")
    {
      Logger.Warn(ex);
      mySession.RaiseTargetNotificationSent(message, NotificationType.Error);
    }

    private void AddToCache([NotNull] ExtendedDebugData debugData)
    {
      using (myLock.UsingWriteLock())
      {
        myCache.Add(debugData);
      }
    }

    private static readonly ILogger ourLog = JetBrains.Util.Logging.Logger.GetLogger<DebugDataProvider>();

    private static ExternalSymbolsType GetSymbolsForCache(ExternalSymbols symbols)
    {
      var type = (ExternalSymbolsType) 0;
      if (symbols.Has(ExternalSymbols.Decompiled))
      {
        type |= ExternalSymbolsType.Disassembly;
      }

      if (symbols.Has(ExternalSymbols.ExternalSymbolsFile))
      {
        type |= ExternalSymbolsType.Assembled;
      }

      return type;
    }

    /// <summary>
    /// Maps caller flags to what the host is asked for: MetadataOnly requests disassembly data and
    /// NormalizedType requests assembled data.
    /// </summary>
    private static ExternalSymbolsType GetSymbolsForHost(ExternalSymbols symbols)
    {
      var type = (ExternalSymbolsType) 0;
      if (symbols.Has(ExternalSymbols.MetadataOnly))
      {
        type |= ExternalSymbolsType.Disassembly;
      }

      if (symbols.Has(ExternalSymbols.NormalizedType))
      {
        type |= ExternalSymbolsType.Assembled;
      }

      return type;
    }
  }
}
