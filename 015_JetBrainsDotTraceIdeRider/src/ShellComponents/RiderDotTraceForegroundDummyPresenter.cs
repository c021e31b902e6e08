using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Progress;
using JetBrains.Common.Util;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  // Rider presents progress using background tasks, so we don't need dotTrace progress in status bar here
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderDotTraceForegroundDummyPresenter : IForegroundProgressPresenter
  {
    /// <summary>
    /// Does nothing on purpose, because IDE background tasks already show progress.
    /// </summary>
    public void ShowOperationProgress(IAsyncOperation asyncOperation)
    {
    }

    /// <summary>
    /// Does nothing; the indicator is ignored.
    /// </summary>
    public void InjectProgressIndicator(Lifetime lifetime, IProgressIndicator progress)
    {
    }
  }
}
