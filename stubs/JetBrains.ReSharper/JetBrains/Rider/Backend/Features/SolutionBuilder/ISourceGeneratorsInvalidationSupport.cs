// Stands in for the IDE's extension point told of each build request, so that source generators can be invalidated.
using JetBrains.ProjectModel.Features.SolutionBuilders;

namespace JetBrains.Rider.Backend.Features.SolutionBuilder;

public interface ISourceGeneratorsInvalidationSupport
{
  void HandleBuildRequest(SolutionBuilderRequest builderRequest);
}
