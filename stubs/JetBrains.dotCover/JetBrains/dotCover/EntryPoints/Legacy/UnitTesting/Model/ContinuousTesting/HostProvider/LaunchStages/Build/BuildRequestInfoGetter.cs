// Stands in for the coverage engine's reading of a build request's outcome.
using JetBrains.ProjectModel.Features.SolutionBuilders;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build;

public class BuildRequestInfoGetter
{
  public virtual bool GetSuccess(BuildRequestBase request) => !request.HasErrors.Value;
}
