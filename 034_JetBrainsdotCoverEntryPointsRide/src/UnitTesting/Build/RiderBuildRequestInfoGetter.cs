/*
 * Treats a solution build request as successful only when its HasErrors and HasCancelled values
 * are both false, so a cancelled build with no errors still counts as failed.
 */
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.Build
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderBuildRequestInfoGetter : BuildRequestInfoGetter
  {
    public override bool GetSuccess(BuildRequestBase request)
    {
      return !request.HasErrors.Value && !request.HasCancelled.Value;
    }
  }
}
