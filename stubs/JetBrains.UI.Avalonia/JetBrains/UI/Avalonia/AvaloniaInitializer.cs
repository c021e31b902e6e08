// Stands in for the UI framework's start-up of Avalonia in a UI process: the application on this desktop's platform with Skia's software rendering and the simple theme, its UI thread the caller's.
using Avalonia;
using Avalonia.Themes.Simple;
using JetBrains.UI.Avalonia.Application;

namespace JetBrains.UI.Avalonia
{
  public static class AvaloniaInitializer
  {
    public static string? ApplicationName { get; private set; }

    public static void Initialize(string applicationName)
    {
      ApplicationName = applicationName;
      AppBuilder.Configure<AvaloniaApplication>().UsePlatformDetect().With(new X11PlatformOptions { RenderingMode = new[] { X11RenderingMode.Software } })
        .AfterSetup(_ => global::Avalonia.Application.Current!.Styles.Add(new SimpleTheme())).SetupWithoutStarting();
    }
  }
}
