/*
 * Adds an action that covers the tests found in the current editor or selection context. The base
 * class works out which tests apply and starts the launch. This class only chooses the dotCover
 * host provider and the activation rule, and it places the action in three menus.
 */
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.Feature.Services.Actions;
using JetBrains.ReSharper.Feature.Services.Menu;
using JetBrains.ReSharper.UnitTestFramework.Actions;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting.Actions
{
  /// <summary>
  /// The action is inserted last into the solution item test group and the unit test context menu,
  /// and first into the run-from-context group.
  /// </summary>
  [Action(typeof(Strings), "UnitTesting_CoverUnitTestsAction_Text", Icon = typeof(DotCoverThemedIcons.UnitTestingCover), VsShortcuts = new[] { "Control+U H", "Control+U Control+H" }, IdeaShortcuts = new[] { "Control+T H", "Control+T Control+H" }, Id = 5286)]
  public class CoverTestsInCurrentContextAction : UnitTestRunFromContextAction, IInsertLast<IntoSolutionItemGroup_Test>, IInsertLast<UnitTestContextMenuActionGroup>, IInsertFirst<UnitTestRunFromContextActionGroup>
  {
    // The provider is returned by its id, which makes every launch from this action a coverage
    // launch.
    protected override IHostProvider GetHostProvider()
    {
      return UnitTestHost.Instance.GetProvider(DotCoverHostProvider.ProviderId);
    }

    // The flag is inverted before the call, so focusing the session and the activation argument
    // are opposite booleans.
    protected override void DoWhenLaunchCreated(IUnitTestLaunch launch, bool sessionShouldBeFocused)
    {
      launch.ActivateOnUnitTestLaunchStarted(!sessionShouldBeFocused);
    }
  }
}
