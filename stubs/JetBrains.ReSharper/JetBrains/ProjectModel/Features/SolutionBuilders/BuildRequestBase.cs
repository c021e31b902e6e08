// Stands in for the IDE's request to build the solution, with its outcome.
using JetBrains.DataFlow;

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

public class BuildRequestBase
{
  public BuildRequestBase(SolutionBuilderRequestAdvancedSettings settings) => Settings = settings;

  public SolutionBuilderRequestAdvancedSettings Settings { get; }

  public IProperty<bool> HasErrors { get; } = new Property<bool>("HasErrors", false);

  public IProperty<bool> HasCancelled { get; } = new Property<bool>("HasCancelled", false);
}
