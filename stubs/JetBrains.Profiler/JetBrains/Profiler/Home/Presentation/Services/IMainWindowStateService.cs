// Stands in for the profiler home's state of the main window.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.Profiler.Home.Presentation.Services
{
  public interface IMainWindowStateService
  {
    IDataProvider<WindowState> WindowState { get; }
  }

  public enum WindowState
  {
    Normal,
    Minimized,
    Maximized
  }
}
