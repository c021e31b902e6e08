using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// Maps document URLs from symbols to the user's files and back: a URL whose file exists is its own user path,
  /// else the symbol-to-user resolvers are asked, highest priority first.
  /// </summary>
  public abstract class PathResolutionManager : IPathResolutionManager
  {
    private readonly ILogger myLogger;
    private readonly ISymbolToUserPathResolver[] mySymbolToUserPathResolvers;
    private readonly IUserPathToSymbolResolver[] myUserPathToSymbolResolvers;

    public ISignal<Unit> ResolversUpdated { get; } = new Signal<Unit>();

    protected PathResolutionManager(ILogger logger, Lifetime lifetime,
      IEnumerable<ISymbolToUserPathResolver> symbolToUserPathResolvers,
      IEnumerable<IUserPathToSymbolResolver> userPathToSymbolResolvers)
    {
      myLogger = logger;
      mySymbolToUserPathResolvers = symbolToUserPathResolvers.OrderByDescending(resolver => resolver.Priority).ToArray();
      myUserPathToSymbolResolvers = userPathToSymbolResolvers.ToArray();
      foreach (var resolver in mySymbolToUserPathResolvers)
        resolver.Changed.Advise(lifetime, () => ResolversUpdated.Fire(Unit.Instance));
    }

    protected abstract bool Exists(string path);

    protected abstract bool ExistsOnDebugMachine(string path);

    public abstract IVirtualPathSymbolManager GetPathSymbolManager(ISymbolUrl url);

    public abstract IVirtualPathSymbolManager GetPathSymbolManager(IUserDebugPath userPath);

    public virtual bool ShouldConvertPathsToSystemIndependent() => true;

    public IManagedSymbolUrl CreateManagedSymbolUrlFrom(string url, ISymbolModuleInfo moduleInfo) => new SymbolUrl(url, moduleInfo);

    protected IManagedSymbolUrl ToManagedSymbolUrl(ISymbolUrl url) =>
      url as IManagedSymbolUrl ?? CreateManagedSymbolUrlFrom(url.OriginUrl, url.ModuleInfo);

    public IUserPathToSymbolResolver CreateUserPathToSymbolResolver(Lifetime lifetime, IEnumerable<IManagedSymbolUrl> urls) =>
      new UrlsResolver(this, urls.ToArray());

    /// <summary>The user's file for a symbol URL: the URL itself when it exists, else the first resolver's answer, else null.</summary>
    private string TryResolveUserPath(ISymbolUrl url)
    {
      if (Exists(url.OriginUrl)) return url.OriginUrl;
      foreach (var resolver in mySymbolToUserPathResolvers)
        if (resolver.TryResolve(url) is { } path)
        {
          myLogger.Trace($"Resolved '{url.OriginUrl}' to '{path}'");
          return path;
        }
      return null;
    }

    /// <summary>
    /// Finds among one module's document URLs the one a user path stands for: the URL naming the same path, else one
    /// with the same file name that resolves to the user path, else what the registered resolvers answer.
    /// </summary>
    private sealed class UrlsResolver : IUserPathToSymbolResolver
    {
      private readonly PathResolutionManager myManager;
      private readonly IManagedSymbolUrl[] myUrls;

      public UrlsResolver(PathResolutionManager manager, IManagedSymbolUrl[] urls)
      {
        myManager = manager;
        myUrls = urls;
      }

      public ISymbolUrl TryResolve(IUserDebugPath userPath)
      {
        var sameName = myUrls.Where(url => url.ShortName.Equals(userPath.ShortName)).ToArray();
        return sameName.FirstOrDefault(userPath.Match)
               ?? sameName.FirstOrDefault(url => myManager.TryResolveUserPath(url) is { } path && userPath.Match(path))
               ?? myManager.myUserPathToSymbolResolvers.Select(resolver => resolver.TryResolve(userPath)).FirstOrDefault(url => url != null);
      }
    }
  }
}
