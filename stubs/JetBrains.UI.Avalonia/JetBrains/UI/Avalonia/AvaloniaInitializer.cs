// Stands in for the UI framework's start-up of Avalonia in a UI process: the renderer is not rebuilt, it only keeps the application's name.
namespace JetBrains.UI.Avalonia
{
  public static class AvaloniaInitializer
  {
    public static string? ApplicationName { get; private set; }

    public static void Initialize(string applicationName) => ApplicationName = applicationName;
  }
}
