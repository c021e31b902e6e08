/*
 * Checks that a resolver over two symbol documents built under /agent/work/src finds no match for
 * a user file under /home/me. Once HeuristicPathResolver gets a mapping between the two paths, it
 * returns the App document and not the Lib one with the same file name. UserPath matches only an
 * exact path string.
 */
using System.Reflection;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.PathResolution;

namespace Mono.Debugging.Tests
{
  public class PathResolutionTests
  {
    private sealed class UserPath : IUserDebugPath
    {
      public UserPath(string path) => Path = path;
      public string Path { get; }
      public ShortName ShortName => ShortName.Create(Path);
      public bool Match(string path) => path == Path;
      public bool Match(ISymbolUrl url) => url.Match(Path);
    }

    [Fact]
    public void UserFileFindsTheDocumentBuiltOnAnotherMachineOnceItsPrefixIsMapped()
    {
      var logger = Logger.GetLogger<PathResolutionTests>();
      var heuristic = new HeuristicPathResolver(logger);
      var manager = new DebuggerPathResolutionManager(logger, Lifetime.Eternal, new[] { heuristic }, new IUserPathToSymbolResolver[0],
        null, new FileExistenceCache(), DispatchProxy.Create<IDebuggerSession, DebugTimeTests.Engine>());
      var app = manager.CreateManagedSymbolUrlFrom("/agent/work/src/App/Program.cs", null);
      var lib = manager.CreateManagedSymbolUrlFrom("/agent/work/src/Lib/Program.cs", null);
      // Lib is listed first, so picking App later depends on the mapping and not on list order.
      var resolver = manager.CreateUserPathToSymbolResolver(Lifetime.Eternal, new[] { lib, app });
      var userPath = new UserPath("/home/me/App/Program.cs");

      // Before any mapping, the shared file name alone does not resolve to either document.
      Assert.Null(resolver.TryResolve(userPath));
      heuristic.AddSymbolToUserPathMapping("/agent/work/src/App/Program.cs", "/home/me/App/Program.cs");
      Assert.Same(app, resolver.TryResolve(userPath));
    }
  }
}
