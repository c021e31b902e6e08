// Plays the IDE's side of the MAUI hot-reload agent: listens on 127.0.0.1, lets the agent connect, sends new XAML for a loaded view.
using System;
using System.Net;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.HotReloadAgent;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model.HotReloadAgentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;

namespace Host.Jobs
{
  public class MauiHotReloadJob : IHostJob
  {
    /// <summary>
    /// The Label text here is the exact string Run compares against, so changing one means changing
    /// the other.
    /// </summary>
    public const string NewXaml = """
      <ContentView xmlns="http://schemas.microsoft.com/dotnet/2021/maui" xmlns:x="http://schemas.microsoft.com/winfx/2009/xaml" x:Class="Host.Jobs.MauiSampleView">
        <Label Text="Hello from the edited XAML" />
      </ContentView>
      """;

    public string Name => "maui-hot-reload";

    public string Usage => ": a MAUI view reloads XAML sent over the agent's connection";

    public int Run(string[] args)
    {
      using var definition = new LifetimeDefinition();
      var result = Reload(definition.Lifetime, Console.WriteLine);
      Console.WriteLine($"label after reload: {result}");
      // Exit code 0 only when the reloaded label text matches NewXaml's text; a null result or the
      // old text gives 1.
      return result == "Hello from the edited XAML" ? 0 : 1;
    }

    /// <summary>Returns the view's label text after the edit, or null when the reload didn't arrive.</summary>
    public static string Reload(Lifetime lifetime, Action<string> log)
    {
      // All model setup and firing below is queued onto this one scheduler thread, which the
      // protocol and wire were also given.
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "ide");
      // Port 0 lets the system choose a free loopback port; server.Port later tells the agent
      // where to connect.
      var server = new SocketWire.Server(lifetime, scheduler, new IPEndPoint(IPAddress.Loopback, 0));
      var protocol = new Protocol("ide", new Serializers(), new Identities(IdKind.Server), scheduler, server, lifetime);
      var model = new ReflectionSerializersFacade().Activator.Activate<HotReloadAgentModel>();
      var connected = new ManualResetEventSlim();
      scheduler.Queue(() =>
      {
        // Identify runs before Bind so the model has its ids when it binds under the same name.
        model.Identify(protocol.Identities, RdId.Root.Mix(nameof(HotReloadAgentModel)));
        model.Bind(lifetime, protocol, nameof(HotReloadAgentModel));
        // Only a log line containing "Info" sets connected; every other line is just passed to
        // log.
        model.Log.Advise(lifetime, line => { log($"listener got: {line}"); if (line.Contains("Info")) connected.Set(); });
      });

      // The inline dispatcher runs MAUI's dispatched work on this thread, so the view is built and
      // updated without a UI loop.
      DispatcherProvider.SetCurrent(new InlineDispatcherProvider());
      Application.Current = new Application();
      // If the controller can't be created, the result is null and Run returns 1.
      if (!HotReloadController.Create(server.Port, "127.0.0.1")) return null;
      var view = new MauiSampleView();
      log($"label before reload: {((Label)view.Content).Text}");

      // At most 50 rounds of 100 ms each, about 5 seconds, logging through the agent each time
      // until connected is set.
      for (var i = 0; i < 50 && !connected.IsSet; i++)
      {
        HotReloadAgent.Log("agent connected");
        connected.Wait(100);
      }
      var reloaded = new ManualResetEventSlim();
      // The handler is attached before the update is fired so a child added by the reload can't be
      // missed.
      view.ChildAdded += (_, _) => reloaded.Set();
      scheduler.Queue(() => model.UpdateXaml.Fire(new RdXamlUpdate(typeof(MauiSampleView).Assembly.GetName().Name, "Jobs/MauiSampleView.xaml", NewXaml)));
      // The result is read even after the 10 s timeout, so a missing reload yields the old text.
      reloaded.Wait(TimeSpan.FromSeconds(10));
      Thread.Sleep(200);
      return (view.Content as Label)?.Text;
    }
  }

  /// <summary>A view whose XAML (MauiSampleView.xaml) the MAUI build embeds and loads in InitializeComponent.</summary>
  public partial class MauiSampleView : ContentView
  {
    public MauiSampleView() => InitializeComponent();
  }

  /// <summary>Stands in for the app's UI thread: runs each action at once on the caller's thread.</summary>
  public class InlineDispatcherProvider : IDispatcherProvider
  {
    /// <summary>
    /// Every thread gets this same dispatcher instance.
    /// </summary>
    private readonly InlineDispatcher myDispatcher = new();

    public IDispatcher GetForCurrentThread() => myDispatcher;

    private sealed class InlineDispatcher : IDispatcher
    {
      public bool IsDispatchRequired => false;

      public bool Dispatch(Action action)
      {
        action();
        return true;
      }

      public bool DispatchDelayed(TimeSpan delay, Action action)
      {
        // The caller's thread is blocked for the whole delay.
        Thread.Sleep(delay);
        action();
        return true;
      }

      /// <summary>
      /// Any caller that asks for a timer gets an exception.
      /// </summary>
      public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
  }
}
