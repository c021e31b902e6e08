/*
 * Solution component that sets the base container's RdHost to the dotTrace host model of the
 * current solution, looking it up once when the component is constructed.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;
using JetBrains.Rider.Backend.Features;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDotTraceHost : DotTraceHostContainerBase
  {
    public RiderDotTraceHost(SolutionModel solutionModel)
    {
      RdHost = solutionModel.GetCurrentSolution().GetDotTraceHost();
    }
  }
}
