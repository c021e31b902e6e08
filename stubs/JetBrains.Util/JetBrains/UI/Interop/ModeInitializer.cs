// Stand-in for the platform's process mode initializer that the programs call first thing in Main; no UI modes exist here.
namespace JetBrains.UI.Interop
{
  public static class ModeInitializer
  {
    public static bool IsConsoleMode { get; private set; }

    public static void Init(bool consoleMode) => IsConsoleMode = consoleMode;
  }
}
