// Stands in for the profiler libraries' Avalonia modal dialog controller, which a host may hide behind its own.
namespace JetBrains.Common.UI.Avalonia.Wrappers
{
  public class AvaloniaDialogController
  {
  }
}
