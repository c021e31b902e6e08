// Stands in for the profiler libraries' user-interface services of a profiling session: questions and launcher progress.
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

public class UIComponents
{
  public UIComponents(IHostUI hostUi, ILauncherUI launcherUi)
  {
    HostUI = hostUi;
    LauncherUI = launcherUi;
  }

  public IHostUI HostUI { get; }

  public ILauncherUI LauncherUI { get; }
}
