/*
 * Adds an action that runs the tests of the current tree under coverage. It reuses the tree-run
 * base class and only supplies the dotCover host descriptor and an activation rule. It has no
 * shortcut and no explicit id.
 */
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.UnitTestFramework.Actions;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting.Actions
{
  /// <summary>
  /// An action that runs all tests in the current tree with coverage.
  /// </summary>
  [Action(typeof(Strings), "UnitTesting_CoverAllTestsAction_Text", Icon = typeof(DotCoverThemedIcons.UnitTestingCoverAll))]
  public class CoverAllTestsInCurrentTreeAction : UnitTestRunTreeActionBase
  {
    /// <summary>
    /// The provider is resolved through the shared host registry by the dotCover provider id.
    /// </summary>
    protected override IHostProviderDescriptor GetHostProviderDescriptor()
    {
      return UnitTestHost.Instance.GetProviderDescriptor(DotCoverHostProvider.ProviderId);
    }

    /// <summary>
    /// The launch receives the negation of sessionShouldBeFocused when it starts.
    /// </summary>
    protected override void DoWhenLaunchCreated(IUnitTestLaunch launch, bool sessionShouldBeFocused)
    {
      launch.ActivateOnUnitTestLaunchStarted(!sessionShouldBeFocused);
    }
  }
}
