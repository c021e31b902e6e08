// Stands in for the worker library's flag that a hot reload session is active, for as long as the session's lifetime.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynHotReloadStatus
{
  public IViewableProperty<bool> HotReloadIsActive { get; } = new ViewableProperty<bool>(false);

  public void Activate(Lifetime lifetime) => lifetime.Bracket(() => HotReloadIsActive.Value = true, () => HotReloadIsActive.Value = false);
}
