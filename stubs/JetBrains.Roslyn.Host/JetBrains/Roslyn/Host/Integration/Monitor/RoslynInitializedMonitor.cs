// Stands in for the IDE's watch over whether its Roslyn worker has initialized: true while the running worker is ready.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynInitializedMonitor
{
  public RoslynInitializedMonitor(Lifetime lifetime, RoslynReadyMonitor readyMonitor)
  {
    Initialized.Value = readyMonitor.Ready;
    readyMonitor.ReadyChanged.Advise(lifetime, _ => Initialized.Value = readyMonitor.Ready);
  }

  public IViewableProperty<bool> Initialized { get; } = new ViewableProperty<bool>(false);
}
