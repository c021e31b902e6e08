// Stands in for the memory profiler GUI's shared UI services, read by its views.
using JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;
using JetBrains.UI.Avalonia.Actions;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.dotMemory.Avalonia.GUI.Common
{
  public static class StaticUiElements
  {
    public static bool IsInRider { get; set; }

    public static IAvaloniaActionRunner ActionRunner { get; set; }

    public static IThemeLoader ThemeLoader { get; set; }

    public static IDialogService DialogService { get; set; }
  }
}
