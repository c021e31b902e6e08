// Stands in for the UI framework's engine of a UI process shown in the IDE: Avalonia on this desktop's platform with Skia and the simple theme; the IDE's theme loader, threading and icon host are plain stand-ins.
using System.Threading;
using Avalonia;
using Avalonia.Themes.Simple;
using Avalonia.Threading;
using JetBrains.UI.Avalonia.Application;
using JetBrains.Application.Environment;
using JetBrains.UI.Avalonia.Icons.ThemedIconManager;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.UI.Avalonia.Ide.Application.Rider
{
  public static class AvaloniaRiderEngineEx
  {
    public static JetHost OnAvaloniaRiderEngine<TApplication>(this JetHost host, bool forceGpu, IFilter[] filters)
      where TApplication : global::Avalonia.Application, new()
    {
      host.Services.Add(() => new ThemeLoader());
      host.Services.Add(() => new AvaloniaThreading());
      host.Services.Add(() => new IDE.UI.IconHost());
      host.Services.Add(() => new ThemedIconManager.AvaloniaThemedIconManagerComponent());
      host.Engine = (lifetime, start) =>
      {
        AppBuilder.Configure<TApplication>().UsePlatformDetect().With(new X11PlatformOptions { RenderingMode = forceGpu ? new[] { X11RenderingMode.Glx, X11RenderingMode.Software } : new[] { X11RenderingMode.Software } })
          .AfterSetup(_ => global::Avalonia.Application.Current!.Styles.Add(new SimpleTheme())).SetupWithoutStarting();
        Dispatcher.UIThread.Post(start);
        var cancellation = new CancellationTokenSource();
        lifetime.OnTermination(cancellation.Cancel);
        Dispatcher.UIThread.MainLoop(cancellation.Token);
      };
      return host;
    }
  }
}
