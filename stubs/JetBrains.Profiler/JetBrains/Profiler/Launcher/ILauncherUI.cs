// Stands in for the profiler libraries' progress display of the launcher.
using JetBrains.Application.Progress;
using JetBrains.Lifetimes;

namespace JetBrains.Profiler.Launcher;

public interface ILauncherUI
{
  IProgressIndicator GetProgressor(Lifetime lifetime);
}
