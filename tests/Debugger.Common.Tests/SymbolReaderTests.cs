/*
 * Checks caching and failure handling in ManagedSymbolReaderBase through a subclass that records
 * each implementation call. A stub manager creates urls for the reader's document paths and
 * resolves a user path to the first stored url that matches it. Firing the stub's ResolversUpdated
 * signal is expected to clear the reader's caches. Failing lookups come back as null or empty
 * results rather than exceptions.
 */
using System;
using System.Collections.Generic;
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.DiaSymReader;

namespace Debugger.Common.Tests
{
  public class SymbolReaderTests
  {
    private sealed record UserPath(string Path) : IUserDebugPath
    {
      public ShortName ShortName => ShortName.Create(Path);
      public bool Match(string path) => path == Path;
      public bool Match(ISymbolUrl url) => url.OriginUrl == Path;
    }

    private sealed class Url : IManagedSymbolUrl
    {
      public Url(string path, ISymbolModuleInfo module) { OriginUrl = path; ModuleInfo = module; }
      public string OriginUrl { get; }
      public ShortName ShortName => ShortName.Create(OriginUrl);
      public ISymbolModuleInfo ModuleInfo { get; }
      public bool Match(string path) => path == OriginUrl;
      public bool Match(ISymbolUrl url) => url.OriginUrl == OriginUrl;
      public bool MatchIgnoreModules(string path) => Match(path);
    }

    /// <summary>
    /// Acts as both manager and resolver: each created resolver adds its urls to one shared list,
    /// so resolution searches every url handed in so far.
    /// </summary>
    private sealed class Resolution : IPathResolutionManager, IUserPathToSymbolResolver
    {
      private readonly List<ISymbolUrl> myUrls = new List<ISymbolUrl>();
      public ISignal<Unit> ResolversUpdated { get; } = new Signal<Unit>();
      public IManagedSymbolUrl CreateManagedSymbolUrlFrom(string url, ISymbolModuleInfo moduleInfo) => new Url(url, moduleInfo);

      public IUserPathToSymbolResolver CreateUserPathToSymbolResolver(Lifetime lifetime, IEnumerable<IManagedSymbolUrl> urls)
      {
        myUrls.AddRange(urls);
        return this;
      }

      /// <summary>
      /// List.Find returns null when no url matches, so a path outside the reader's documents
      /// resolves to nothing.
      /// </summary>
      public ISymbolUrl TryResolve(IUserDebugPath userPath) => myUrls.Find(userPath.Match);
    }

    private sealed class Reader : ManagedSymbolReaderBase
    {
      /// <summary>
      /// Records method tokens as uint and document lookups as origin urls, in call order.
      /// </summary>
      public readonly List<object> Calls = new List<object>();

      /// <summary>
      /// The single document path /src/a.cs is the only url the resolver can return.
      /// </summary>
      public Reader(IPathResolutionManager resolution)
        : base(JetBrains.Util.Logging.Logger.GetLogger<Reader>(), new[] { "/src/a.cs" }, resolution, new SymbolModuleInfo(Guid.NewGuid()), Lifetime.Eternal, SymbolsType.Portable)
      {
      }

      public override bool TryUpdateReader(EnCDelta enCDelta) => false;

      protected override IManagedSymbolDocument GetDocumentImpl(ISymbolUrl url)
      {
        Calls.Add(url.OriginUrl);
        return null;
      }

      protected override IManagedSymbolMethod GetMethodImpl(uint token)
      {
        Calls.Add(token);
        // Token 2 throws; the calls list shows it is asked only once for two lookups, so a failure
        // is remembered like a result.
        if (token == 2) throw new InvalidOperationException("broken symbols");
        return null;
      }

      /// <summary>
      /// Throws; the test expects GetDocuments to return an empty result instead.
      /// </summary>
      protected override IReadOnlyList<IManagedSymbolDocument> GetDocumentsImpl() => throw new InvalidOperationException();

      /// <summary>
      /// Throws; the test expects TryGetUnmanagedReader to return null instead.
      /// </summary>
      protected override T TryGetUnmanagedReaderImpl<T>() => throw new NotSupportedException();
    }

    [Fact]
    public void ReaderCachesLookupsUntilResolversChangeAndTurnsFailuresIntoEmptyResults()
    {
      var resolution = new Resolution();
      var reader = new Reader(resolution);

      reader.GetMethod(1); reader.GetMethod(1); reader.GetMethod(2); reader.GetMethod(2);
      Assert.Null(reader.GetDocument(new UserPath("/src/a.cs")));
      Assert.Null(reader.GetDocument(new UserPath("/src/a.cs")));
      Assert.Null(reader.GetDocument(new UserPath("/src/other.cs")));
      // Each distinct key reached the implementation once, because repeats hit the cache.
      // /src/other.cs resolves to no url, so no document lookup happens for it.
      Assert.Equal(new object[] { 1u, 2u, "/src/a.cs" }, reader.Calls);

      // After the signal the same keys reach the implementation again, which shows both caches
      // were dropped.
      resolution.ResolversUpdated.Fire(Unit.Instance);
      reader.GetMethod(1);
      reader.GetDocument(new UserPath("/src/a.cs"));
      Assert.Equal(new object[] { 1u, 2u, "/src/a.cs", 1u, "/src/a.cs" }, reader.Calls);

      Assert.Empty(reader.GetDocuments());
      Assert.Null(reader.TryGetUnmanagedReader<ISymUnmanagedReader>());
    }
  }
}
