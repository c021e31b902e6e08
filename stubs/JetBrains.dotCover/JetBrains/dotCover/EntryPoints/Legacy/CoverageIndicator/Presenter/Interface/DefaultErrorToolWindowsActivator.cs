// Stands in for the coverage engine's default way of showing the build errors: none.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.Presenter.Interface;

public class DefaultErrorToolWindowsActivator : IErrorsToolWindowActivator
{
  public void ActivateErrorsToolWindow(bool resharperBuild)
  {
  }
}
