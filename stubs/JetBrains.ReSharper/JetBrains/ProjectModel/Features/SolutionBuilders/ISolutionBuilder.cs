// Stands in for the IDE's solution builder.

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

public interface ISolutionBuilder
{
  BuildRequestBase Build(SolutionBuilderRequestAdvancedSettings settings);
}
