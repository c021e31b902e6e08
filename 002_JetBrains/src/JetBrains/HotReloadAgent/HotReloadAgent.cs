/*
 * Connects a running app to the IDE over an Rd socket and applies the XAML updates the IDE pushes.
 * Create picks a host, starts a client socket on its own scheduler thread, and on that thread
 * binds the model and subscribes to updates. Each update is stored in XamlResourceProvider before
 * the provider reloads the objects tracked for that resource. Log lines go to the console and,
 * once the model is bound, to the IDE as well.
 */
using System;
using System.Linq;
using System.Net;
using JetBrains.Collections.Viewable;
using JetBrains.HotReloadAgent.Resources;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model.HotReloadAgentModel;

namespace JetBrains.HotReloadAgent
{
  /// <summary>
  /// Runs in the app: connects to the IDE's listener, sends its log there, and reloads XAML the IDE sends.
  /// </summary>
  public static class HotReloadAgent
  {
    /// <summary>
    /// Stays null until the queued binding step has run, so any earlier log line reaches only the
    /// console.
    /// </summary>
    private static HotReloadAgentModel ourModel;

    /// <summary>
    /// Connects to the first of the host addresses (separated by ';' or ',') that parses; false when the factory
    /// reports the app incompatible or no address is given.
    /// </summary>
    public static bool Create(int port, string hostAddresses, IHotReloadProviderFactory factory)
    {
      var incompatibility = factory.CheckCompatibility();
      if (incompatibility != null)
      {
        LogError($"Hot reload is not supported: {incompatibility}");
        return false;
      }

      var address = (hostAddresses ?? "").Split(';', ',').Select(a => IPAddress.TryParse(a.Trim(), out var ip) ? ip : null).FirstOrDefault(a => a != null);
      if (address == null)
      {
        LogError($"No host address to connect to in '{hostAddresses}'");
        return false;
      }

      // With the eternal lifetime, the scheduler thread and the socket are never torn down here.
      var lifetime = Lifetime.Eternal;
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "HotReloadAgent");
      var wire = new SocketWire.Client(lifetime, scheduler, new IPEndPoint(address, port), "HotReloadAgent");
      var protocol = new Protocol("HotReloadAgent", new Serializers(), new Identities(IdKind.Client), scheduler, wire, lifetime);
      var model = new ReflectionSerializersFacade().Activator.Activate<HotReloadAgentModel>();
      var provider = factory.CreateProvider();
      provider.Sender = new Sender(model);
      // Binding and subscribing run on the scheduler thread, the same thread that Write and Sender
      // queue their signal fires onto.
      scheduler.Queue(() =>
      {
        model.Identify(protocol.Identities, RdId.Root.Mix(nameof(HotReloadAgentModel)));
        model.Bind(lifetime, protocol, nameof(HotReloadAgentModel));
        model.UpdateXaml.Advise(lifetime, update =>
        {
          var id = new ResourceId(update.AssemblyName, update.ResourcePath);
          Log($"XAML update for '{id.Path}' in '{id.AssemblyName}'");
          // The content is stored first, so the resource queries made during the reload find the
          // new XAML in XamlResourceProvider.
          XamlResourceProvider.SetResourceContent(id, update.Content);
          try
          {
            provider.Reload(id);
          }
          catch (Exception e)
          {
            Log(e);
          }
        });
        ourModel = model;
      });
      // True only means the connection was started; whether it succeeds is not awaited.
      return true;
    }

    public static void Log(string message) => Write("Info", message);

    public static void Log(Exception exception) => Write("Error", exception.ToString());

    public static void LogWarning(string message) => Write("Warning", message);

    public static void LogError(string message) => Write("Error", message);

    private static void Write(string level, string message)
    {
      var line = $"[HotReloadAgent] {level}: {message}";
      Console.WriteLine(line);
      var model = ourModel;
      if (model != null) model.Proto.Scheduler.Queue(() => model.Log.Fire(line));
    }

    private sealed class Sender(HotReloadAgentModel model) : IHotReloadSender
    {
      public void Message(RdHotReloadMessage message) => model.Proto.Scheduler.Queue(() => model.Message.Fire(message));
    }
  }
}
