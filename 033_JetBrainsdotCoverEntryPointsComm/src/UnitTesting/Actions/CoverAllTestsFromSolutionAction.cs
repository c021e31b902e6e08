/*
 * Adds a menu action that runs every test in the solution under coverage. The base class builds
 * the launch, and this class only picks the dotCover host and sets how the launch is activated.
 * The action is placed last in the solution run group.
 */
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.UnitTestFramework.Actions;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting.Actions
{
  [Action(typeof(Strings), "UnitTesting_CoverAllTestsFromSolutionAction_Text", Icon = typeof(DotCoverThemedIcons.UnitTestingCoverAll), VsShortcuts = new[] { "Control+U K", "Control+U Control+K" }, IdeaShortcuts = new[] { "Control+T K", "Control+T Control+K" }, Id = 1998)]
  public class CoverAllTestsFromSolutionAction : UnitTestRunSolutionActionsBase, IInsertLast<UnitTestRunSolutionActionsActionGroup>
  {
    // This returns the provider itself rather than a descriptor, because that is what this base
    // class asks for.
    protected override IHostProvider GetHostProvider()
    {
      return UnitTestHost.Instance.GetProvider(DotCoverHostProvider.ProviderId);
    }

    // The inverted focus flag is passed to the launch, as in the other coverage actions.
    protected override void DoWhenLaunchCreated(IUnitTestLaunch launch, bool sessionShouldBeFocused)
    {
      launch.ActivateOnUnitTestLaunchStarted(!sessionShouldBeFocused);
    }
  }
}
