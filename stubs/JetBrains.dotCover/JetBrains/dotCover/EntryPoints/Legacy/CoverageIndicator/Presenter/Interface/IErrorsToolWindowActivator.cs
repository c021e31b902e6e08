// Stands in for the coverage engine's request to show the build errors.

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.Presenter.Interface;

public interface IErrorsToolWindowActivator
{
  void ActivateErrorsToolWindow(bool resharperBuild);
}
