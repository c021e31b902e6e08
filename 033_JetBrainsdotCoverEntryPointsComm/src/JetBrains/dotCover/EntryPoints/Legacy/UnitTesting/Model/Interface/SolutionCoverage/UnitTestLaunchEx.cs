// Brings a covered run's session forward when the run starts.
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage
{
  public static class UnitTestLaunchEx
  {
    public static void ActivateOnUnitTestLaunchStarted(this IUnitTestLaunch launch, bool activate)
    {
      if (activate)
        launch.Started.Advise(launch.Lifetime, _ => launch.Session.Activate());
    }
  }
}
