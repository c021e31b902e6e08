using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.Presenter.Interface;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.SolutionBuilder;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageIndicator
{
  [SolutionComponent(InstantiationEx.LegacyDefault)]
  public class RiderErrorsToolWindowActivator : IErrorsToolWindowActivator, IHideImplementation<DefaultErrorToolWindowsActivator>
  {
    private readonly ISolutionBuilderHost mySolutionBuilderHost;
    public RiderErrorsToolWindowActivator(ISolutionBuilderHost solutionBuilderHost)
    {
      mySolutionBuilderHost = solutionBuilderHost;
    }

    public void ActivateErrorsToolWindow(bool resharperBuild)
    {
      mySolutionBuilderHost.ShowToolWindow(true);
    }
  }
}
