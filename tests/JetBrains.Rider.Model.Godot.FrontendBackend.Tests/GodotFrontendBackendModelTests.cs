/*
 * Binds the same frontend-backend model on both ends of a loopback socket, each side on its own
 * scheduler thread. Three things must cross the wire: a property set by the frontend, a setting
 * set by the backend, and a call the frontend answers. Bind identifies and binds a fresh Solution
 * under a fixed root id on each protocol so both sides address the same model. Wait polls a value
 * for up to ten seconds, since updates arrive on other threads.
 */
using System;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Godot.FrontendBackend;
using SocketWire = JetBrains.Rd.Impl.SocketWire;

public class GodotFrontendBackendModelTests
{
  private static GodotFrontendBackendModel Bind(Lifetime lifetime, IWire wire, IdKind kind, IScheduler scheduler)
  {
    var protocol = new Protocol(kind.ToString(), new Serializers(), new Identities(kind), scheduler, wire, lifetime);
    var solution = new Solution();
    // The same mixed root id on both sides makes the two Solution objects, and the models under
    // them, match over the wire.
    solution.Identify(protocol.Identities, RdId.Root.Mix("solution"));
    solution.Bind(lifetime, protocol, "solution");
    return solution.GetGodotFrontendBackendModel();
  }

  private static T Wait<T>(Func<T> read, Func<T, bool> done)
  {
    var deadline = DateTime.UtcNow.AddSeconds(10);
    T value;
    while (!done(value = read()) && DateTime.UtcNow < deadline) Thread.Sleep(10);
    return value;
  }

  [Fact]
  public void ModelCarriesSignalPropertyAndCallOverSocket()
  {
    using var definition = new LifetimeDefinition();
    var lifetime = definition.Lifetime;
    var backendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "backend");
    var frontendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "frontend");
    var server = new SocketWire.Server(lifetime, backendScheduler);
    var backend = Bind(lifetime, server, IdKind.Server, backendScheduler);
    var frontend = Bind(lifetime, new SocketWire.Client(lifetime, frontendScheduler, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, server.Port)), IdKind.Client, frontendScheduler);

    // The frontend answers the backend's call and sets the Godot path; the backend sets a setting.
    frontendScheduler.Queue(() =>
    {
      ((IRdEndpoint<Unit, int>)frontend.StartDebuggerServer).Set((_, _) => 4711);
      frontend.GodotPath.Value = "/opt/godot";
    });
    // This setting travels the other way, from backend to frontend.
    backendScheduler.Queue(() => backend.BackendSettings.UseDynamicPort.Value = true);

    // Maybe.ValueOrDefault yields null until the property has a value, which Wait treats as not
    // yet arrived.
    Assert.Equal("/opt/godot", Wait(() => backend.GodotPath.Maybe.ValueOrDefault, v => v != null));
    // Sync blocks the test thread until the frontend's handler answers, within the given timeouts.
    Assert.Equal(4711, backend.StartDebuggerServer.Sync(Unit.Instance, new RpcTimeouts(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10))));
    Assert.True(Wait(() => frontend.BackendSettings.UseDynamicPort.Maybe.ValueOrDefault, v => v));
  }
}
