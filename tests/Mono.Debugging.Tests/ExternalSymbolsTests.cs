using System;
using System.Reflection;
using System.Threading.Tasks;
using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.PathResolution;
using Mono.Debugging.ModuleSymbols.External;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class ExternalSymbolsTests
  {
    private sealed class Host : ITypeDebugInfoProvider
    {
      public int Calls;
      public ExtendedDebugData Data;

      public Task<ExtendedDebugData> GetTypeDebugInfoFromToken(Guid mvid, uint token, ExternalSymbolsType type)
      {
        // Every request counts, including the ones answered with null.
        Calls++;
        return Task.FromResult(type.HasFlag(ExternalSymbolsType.Disassembly) ? Data : null);
      }
    }

    [Fact]
    public void DecompiledSymbolsFromTheHostAreCachedPerModuleUntilTheModuleIsCleaned()
    {
      var logger = Logger.GetLogger<ExternalSymbolsTests>();
      var mvid = Guid.NewGuid();
      var method = new DebugMethod(new MetadataToken(0x06000001), Array.Empty<DebugSequencePoint>());
      var document = new DebugDocument(0, "/decompiled/Lib/Widget.cs", Guid.Empty, Array.Empty<byte>());
      // The data holds one method, token 0x06000001, and one document, both for the module with
      // this mvid.
      var host = new Host { Data = new ExtendedDebugData(new DebugData(new[] { document }, new[] { method }), DebugDataOrigin.ExternalReflector, new AssemblyId(mvid), null) };
      var resolution = new DebuggerPathResolutionManager(logger, Lifetime.Eternal, Array.Empty<ISymbolToUserPathResolver>(), Array.Empty<IUserPathToSymbolResolver>(),
        null, new FileExistenceCache(), DispatchProxy.Create<IDebuggerSession, DebugTimeTests.Engine>());
      var session = Answers.Create<IDebuggerSessionInternal>(name => name == "get_PathResolutionManager" ? resolution : null);
      var provider = new DebugDataProvider(Lifetime.Eternal, logger, host, session);
      const ExternalSymbols decompiled = ExternalSymbols.MetadataOnly | ExternalSymbols.Decompiled;

      // The first lookup asks the host. The second method lookup and the document lookup are
      // served from the cache, which keeps Calls at 1.
      Assert.Same(method, provider.GetMethod(mvid, 0x06000001, decompiled)?.Symbol);
      Assert.Same(method, provider.GetMethod(mvid, 0x06000001, decompiled)?.Symbol);
      Assert.Same(document, provider.GetDocument(new UserDebugPath("/decompiled/Lib/Widget.cs"), decompiled)?.Symbol);
      Assert.Equal(1, host.Calls);

      // Symbols of another kind are neither served from the cache nor asked for when the request maps to none.
      Assert.Null(provider.GetMethod(mvid, 0x06000001, ExternalSymbols.ExternalSymbolsFile));
      // A token missing from the cached data makes the provider ask the host again, which accounts
      // for the second call.
      Assert.Null(provider.GetMethod(mvid, 0x06000002, decompiled));
      Assert.Equal(2, host.Calls);

      // Dropping the module's cache makes the next lookup of the same method ask the host a third
      // time.
      provider.CleanCacheForMvid(mvid);
      Assert.Same(method, provider.GetMethod(mvid, 0x06000001, decompiled)?.Symbol);
      Assert.Equal(3, host.Calls);
    }
  }
}
