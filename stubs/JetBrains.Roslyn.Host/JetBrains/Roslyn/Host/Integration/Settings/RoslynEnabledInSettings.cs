// Stands in for the IDE's setting that turns Roslyn analyzers and source generators on; on by default.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Integration.Settings;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynEnabledInSettings
{
  public IViewableProperty<bool> EnabledInSettings { get; } = new ViewableProperty<bool>(true);

  public void SetRoslynEnabled(bool enabled) => EnabledInSettings.Value = enabled;
}
