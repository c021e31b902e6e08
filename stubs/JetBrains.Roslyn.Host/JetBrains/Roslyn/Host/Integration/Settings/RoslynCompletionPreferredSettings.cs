// Stands in for the IDE's setting that prefers Roslyn's code completion; off by default.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Integration.Settings;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynCompletionPreferredSettings
{
  public IViewableProperty<bool> CompletionPreferredSettings { get; } = new ViewableProperty<bool>(false);

  public void SetCompletionPreferred(bool preferred) => CompletionPreferredSettings.Value = preferred;
}
