// Stands in for the profiler libraries' wrapper of the control a dialog is shown from.
namespace JetBrains.Common.UI.Avalonia.Wrappers
{
  public class ControlWrapper
  {
  }
}
