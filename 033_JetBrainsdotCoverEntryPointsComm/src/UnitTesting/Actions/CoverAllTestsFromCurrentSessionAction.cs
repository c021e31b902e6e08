/*
 * Adds a menu action that runs every test of the current unit test session under coverage. It
 * reuses the base class's run-all logic and only swaps in the dotCover host and its own activation
 * rule.
 */
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.UI.Session.Actions;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting.Actions
{
  /// <summary>
  /// Each shortcut is a two-key chord, listed once with a plain second key and once with Control
  /// held for it. There is one set for Visual Studio and one for IDEA key maps.
  /// </summary>
  [Action(typeof(Strings), "UnitTesting_CoverAllTestsFromCurrentSessionAction_Text", Icon = typeof(DotCoverThemedIcons.UnitTestingCoverAll), VsShortcuts = new[] { "Control+U I", "Control+U Control+I" }, IdeaShortcuts = new[] { "Control+T I", "Control+T Control+I" }, Id = 6698)]
  internal class CoverAllTestsFromCurrentSessionAction : UnitTestSessionRunAllActionBase, IInsertFirst<UnitTestSessionRunAllActionGroup>
  {
    // The descriptor is looked up by the same id that DotCoverHostProvider reports, so the launch
    // goes to that provider.
    protected override IHostProviderDescriptor GetHostProviderDescriptor()
    {
      return UnitTestHost.Instance.GetProviderDescriptor(DotCoverHostProvider.ProviderId);
    }

    // The focus flag is inverted before it is passed on. A launch whose session should be focused
    // therefore passes false.
    protected override void DoWhenLaunchCreated(IUnitTestLaunch launch, bool sessionShouldBeFocused)
    {
      launch.ActivateOnUnitTestLaunchStarted(!sessionShouldBeFocused);
    }
  }
}
