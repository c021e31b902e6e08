/*
 * Binds the frontend-backend model on a loopback socket, with the backend on its own scheduler
 * thread and the frontend on the synchronous scheduler. It then calls the macro-expansion endpoint
 * from the frontend. The backend handler returns one expansion for a known path and throws for any
 * other, so the test checks both a returned value and an error reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Plugins.Renderdoc.Model.FrontendBackend;
using SocketWire = JetBrains.Rd.Impl.SocketWire;

public class RenderdocFrontendBackendModelTests
{
  private static RenderdocFrontendBackendModel Bind(Lifetime lifetime, IWire wire, IdKind kind, IScheduler scheduler)
  {
    var protocol = new Protocol(kind.ToString(), new Serializers(), new Identities(kind), scheduler, wire, lifetime);
    var solution = new Solution();
    // The same mixed root id on both protocols lets the two Solution objects match over the wire.
    solution.Identify(protocol.Identities, RdId.Root.Mix("solution"));
    solution.Bind(lifetime, protocol, "solution");
    return solution.GetRenderdocFrontendBackendModel();
  }

  [Fact]
  public void FrontendGetsMacroExpansionsOrTheBackendsErrorOverSocket()
  {
    using var definition = new LifetimeDefinition();
    var lifetime = definition.Lifetime;
    var backendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "backend");
    var server = new SocketWire.Server(lifetime, backendScheduler);
    var backend = Bind(lifetime, server, IdKind.Server, backendScheduler);
    // The frontend uses the synchronous scheduler, so the test thread can call Sync on it
    // directly.
    var frontend = Bind(lifetime, new SocketWire.Client(lifetime, SynchronousScheduler.Instance, new IPEndPoint(IPAddress.Loopback, server.Port)), IdKind.Client, SynchronousScheduler.Instance);
    // The handler is set on the backend's own thread; for any path other than shader.hlsl it
    // throws.
    backendScheduler.Queue(() => backend.OpenFileAndGetMacroCallExpansions.Set((_, path) => path == "shader.hlsl"
      ? new List<RdExpandedMacro> { new RdExpandedMacro(3, 9, "float4(0, 0, 0, 1)") }
      : throw new InvalidOperationException("no such file")));
    // The cast exposes the calling side of the endpoint, which Sync needs.
    var call = (IRdCall<string, List<RdExpandedMacro>>)frontend.OpenFileAndGetMacroCallExpansions;
    var timeouts = new RpcTimeouts(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));

    Assert.Equal(new[] { new RdExpandedMacro(3, 9, "float4(0, 0, 0, 1)") }, call.Sync("shader.hlsl", timeouts));
    // Only the message is checked, not the exception type, and it must carry the handler's text.
    var error = Assert.ThrowsAny<Exception>(() => call.Sync("missing.hlsl", timeouts));
    Assert.Contains("no such file", error.Message);
  }
}
