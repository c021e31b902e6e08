// Stands in for the IDE's solution builder; the build itself is the IDE's and is not run here: each request succeeds.
using System.Collections.Generic;
using JetBrains.ProjectModel;

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

[SolutionComponent]
public class SolutionBuilder : ISolutionBuilder
{
  public List<BuildRequestBase> Requests { get; } = new();

  public BuildRequestBase Build(SolutionBuilderRequestAdvancedSettings settings)
  {
    var request = new BuildRequestBase(settings);
    Requests.Add(request);
    return request;
  }
}
