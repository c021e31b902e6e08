/*
 * Window state service that reports Normal through a provider created once in its constructor and
 * not changed in this class.
 */
using JetBrains.Common.Util.DataPipes;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Gui;

public class DummyMainWindowStateService : IMainWindowStateService
{
  public DummyMainWindowStateService() => this.WindowState = DataProviders.Create(JetBrains.Profiler.Home.Presentation.Services.WindowState.Normal);

  public IDataProvider<WindowState> WindowState { get; }
}
