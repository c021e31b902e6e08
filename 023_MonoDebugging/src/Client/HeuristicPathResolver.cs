/*
 * Maps source paths recorded in symbols to user paths, and finds known document paths close to a
 * given path. Its state sits under one reader-writer lock: a cache from short name to full
 * document urls, the set of directories already scanned, and a map from symbol path prefixes to
 * user path prefixes. The cache is filled from symbol urls or by scanning directories.
 * GetNearestPath picks among cached urls that share the path's short name. TryResolve walks up the
 * parents of a symbol url until it finds a mapped prefix, and adding a prefix mapping fires
 * Changed.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Diagnostics;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client
{
  // ReSharper disable InconsistentlySynchronizedField
  [DebuggerSessionComponent(typeof(DebuggerType))]
  public class HeuristicPathResolver : ISymbolToUserPathResolver
  {
    private readonly ILogger myLogger;

    private readonly OneToSetMap<ShortName, string> myDocumentInfoCache;
    private readonly HashSet<FileSystemPath> myProcessedDirectories = new();
    private readonly Dictionary<FileSystemPath, FileSystemPath> mySymbolToUserPathMapping;

    private readonly ReaderWriterLockSlim myLock = new();

    [Injected]
    protected internal IDebuggerSession Session { get; set; }

    public ISignal<Unit> Changed { get; } = new Signal<Unit>();


    public HeuristicPathResolver(ILogger logger)
    {
      myLogger = logger;
      myDocumentInfoCache = new OneToSetMap<ShortName, string>();
      mySymbolToUserPathMapping = new Dictionary<FileSystemPath, FileSystemPath>();
    }

    public string GetNearestPath(string path)
    {
      if (path.IsNullOrWhitespace())
        return null;

      using var __ = myLock.UsingReadLock();

      var set = myDocumentInfoCache.GetValuesSafe(ShortName.Create(path));
      // If no cached url shares the short name, this returns null without calling DebugPathsUtils.
      return set.IsEmpty() ? null : DebugPathsUtils.GetNearestPath(path, set);
    }

    public void AddSymbolToUserPathMapping(string symbolPath, string userPath)
    {
      // The stored key and value come from DebugPathsUtils.GetPrefixMapping rather than from the
      // raw arguments. A later mapping for the same symbol prefix replaces the earlier one.
      var (symbolToUserMapping, userToSymbolMapping) = DebugPathsUtils.GetPrefixMapping(symbolPath, userPath);
      myLogger.Trace($"Path prefix mapping: '{symbolPath}' -> '{symbolToUserMapping}', '{userPath}' -> '{userToSymbolMapping}'");

      using (myLock.UsingWriteLock())
      {
        mySymbolToUserPathMapping[symbolToUserMapping] = userToSymbolMapping;
      }

      // Fired only after the write lock has been released.
      Changed.Fire();
    }

    public void AddDocumentInfos(IEnumerable<ISymbolUrl> urls)
    {
      if (urls.IsNullOrEmpty())
        return;

      var toList = urls.ToList();

      using (myLock.UsingWriteLock())
        AddDocumentInfosNoLock(toList);
    }

    private void AddDocumentInfosNoLock(List<string> urls)
    {
      foreach (var url in urls)
      {
        myDocumentInfoCache.Add(ShortName.Create(url), url);
      }
    }
    private void AddDocumentInfosNoLock(List<ISymbolUrl> urls)
    {
      foreach (var url in urls)
      {
        myDocumentInfoCache.Add(url.ShortName, url.OriginUrl);
      }
    }

    public void AddDirectory([NotNull] FileSystemPath directory)
    {
      // The cheap read-locked check comes first. The write-locked Add then catches a directory
      // recorded by another thread in between. Because the directory is marked as processed before
      // its scan, a scan that fails is not retried.
      using (myLock.UsingReadLock())
      {
        if (myProcessedDirectories.Contains(directory))
          return;
      }

      using (myLock.UsingWriteLock())
      {
        if (!myProcessedDirectories.Add(directory))
          return;
      }
      myLogger.Info($"Preprocess directory: {directory}");

      using (myLogger.Verbose().StopwatchCookie($"Preprocess directory: {directory}"))
        try
        {
          // Blocks on the async reader's Result. Any failure, including one wrapped by the task,
          // ends in the warning below and leaves the cache unchanged.
          var toList = ManagedSymbolReaderUtil.GetAllDocumentNamesForDirectoryAsync(directory).Result.ToList();

          using (myLock.UsingWriteLock())
            AddDocumentInfosNoLock(toList);

          myLogger.Verbose($"Read urls count: {toList.Count} for directory: {directory}");
        }
        catch (Exception e)
        {
          myLogger.Warn(e, "Failed to GetAllSymbolUrlsForDirectory");
        }
    }

    public int Priority => -100;

    public string TryResolve(ISymbolUrl url)
    {
      var originPath = FileSystemPath.TryParse(url.OriginUrl);

      using var __ = myLock.UsingReadLock();

      // Walks from the full path up through its parents. For example, for origin /a/b/c.cs with a
      // mapping /a to /u, it checks /a/b/c.cs, then /a/b, then /a, and returns /u/b/c.cs. The
      // longest mapped prefix wins.
      for (var parent = originPath; !parent.IsNullOrEmpty(); parent = parent.Parent)
      {
        var prefix = mySymbolToUserPathMapping.TryGetValue(parent);
        if (prefix != null)
          return (prefix / originPath.RemovePrefix(parent).FullPath).FullPath;
      }
      return null;
    }
  }
}
