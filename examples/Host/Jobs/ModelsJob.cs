// Plays both ends of the protocol-model libraries 010 (Unity), 031 (Renderdoc) and 042 (Godot): each model is bound on a backend and a frontend joined by a socket wire on 127.0.0.1, and a value set on one end is read on the other.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.Model.Plugins.Unity;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Godot.FrontendBackend;
using JetBrains.Rider.Model.Unity;
using JetBrains.Rider.Plugins.Renderdoc.Model.FrontendBackend;

namespace Host.Jobs
{
  public class ModelsJob : IHostJob
  {
    public string Name => "models";

    public string Usage => ": the Unity, Renderdoc and Godot protocol models bound on both ends of a socket wire, a value of each carried across";

    public int Run(string[] args)
    {
      using var definition = new LifetimeDefinition();
      var arrivals = Exchange(definition.Lifetime);
      foreach (var (what, arrived) in arrivals) Console.WriteLine($"{what} -> {arrived ?? "nothing arrived"}");
      return arrivals.All(a => a.Arrived != null) ? 0 : 1;
    }

    /// <summary>
    /// Binds each model on both ends and sets a property, fires a signal or makes a call on one end; returns what the
    /// other end got (null where nothing came within 10 s).
    /// </summary>
    public static IReadOnlyList<(string What, object? Arrived)> Exchange(Lifetime lifetime)
    {
      var server = new SocketWire.Server(lifetime, SynchronousScheduler.Instance, new IPEndPoint(IPAddress.Loopback, 0));
      var backend = new Protocol("Backend", new Serializers(), new Identities(IdKind.Server), SynchronousScheduler.Instance, server, lifetime);
      var frontend = new Protocol("Frontend", new Serializers(), new Identities(IdKind.Client), SynchronousScheduler.Instance,
        new SocketWire.Client(lifetime, SynchronousScheduler.Instance, new IPEndPoint(IPAddress.Loopback, server.Port)), lifetime);
      T Backend<T>(string name, T model) where T : RdBindableBase => Bound(lifetime, backend, name, model);
      T Frontend<T>(string name, T model) where T : RdBindableBase => Bound(lifetime, frontend, name, model);
      var timeouts = new RpcTimeouts(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));

      // 010's Unity model: the frontend presses Play.
      var playControls = Backend("playControls", new PlayControls());
      Frontend("playControls", new PlayControls()).Play.Value = true;

      // 010's profiling data: the backend fires the profiler snapshot fetching setting.
      object? fetching = null;
      var settings = Backend("unityApplicationSettings", new UnityApplicationSettings());
      Frontend("unityApplicationSettings", new UnityApplicationSettings()).ProfilerSnapshotFetchingSettings.Advise(lifetime, value => fetching = value);
      settings.ProfilerSnapshotFetchingSettings.Fire(2);

      // 010's texture info: the frontend asks the debugger's side to evaluate a texture.
      Backend("unityTexture", new UnityTexturePropertiesData()).EvaluateTexture.Set((_, request) =>
        new UnityTextureAdditionalActionResult(null, new UnityTextureInfo(2, 1, new List<int> { 0xFF0000, 0x00FF00 }, 64, 32, "RGBA32", "checker", false)));
      var texture = ((IRdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult>) Frontend("unityTexture", new UnityTexturePropertiesData()).EvaluateTexture)
        .Sync(new UnityTextureAdditionalActionParams(1000), timeouts);

      // 031's Renderdoc model: the frontend asks for a shader file's macro expansions.
      var backendSolution = Backend("solution", new Solution());
      var frontendSolution = Frontend("solution", new Solution());
      backendSolution.GetRenderdocFrontendBackendModel().OpenFileAndGetMacroCallExpansions.Set((_, path) => new List<RdExpandedMacro> { new RdExpandedMacro(3, 9, $"float4(0, 0, 0, 1) in {path}") });
      var macros = ((IRdCall<string, List<RdExpandedMacro>>) frontendSolution.GetRenderdocFrontendBackendModel().OpenFileAndGetMacroCallExpansions).Sync("shader.hlsl", timeouts);

      // 042's Godot model: the frontend sets the Godot editor's path.
      var godot = backendSolution.GetGodotFrontendBackendModel();
      frontendSolution.GetGodotFrontendBackendModel().GodotPath.Value = "/opt/godot/godot";

      DpaBackendJob.WaitUntil(() => playControls.Play.Maybe.HasValue && fetching != null && godot.GodotPath.Maybe.HasValue, TimeSpan.FromSeconds(10));
      return new (string, object?)[]
      {
        ("010 Unity model: frontend sets PlayControls.Play = true, backend's Play", playControls.Play.Maybe.HasValue ? playControls.Play.Value : null),
        ("010 profiling data: backend fires UnityApplicationSettings.ProfilerSnapshotFetchingSettings(2), frontend gets", fetching),
        ("010 texture info: frontend calls UnityTexturePropertiesData.EvaluateTexture(1000 ms), backend answers", texture.UnityTextureInfo),
        ("031 Renderdoc: frontend calls OpenFileAndGetMacroCallExpansions(shader.hlsl), backend answers", string.Join(", ", macros)),
        ("042 Godot: frontend sets GodotPath, backend's GodotPath", godot.GodotPath.Maybe.ValueOrDefault),
      };
    }

    private static T Bound<T>(Lifetime lifetime, IProtocol protocol, string name, T model) where T : RdBindableBase
    {
      model.BindProtocolModel(protocol, name, lifetime, JetBrains.Util.Logging.Logger.Root);
      return model;
    }
  }
}
