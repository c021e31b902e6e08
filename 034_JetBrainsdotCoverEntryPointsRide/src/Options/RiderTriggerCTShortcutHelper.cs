/*
 * Serves the continuous-testing options page's shortcut helper by delegating to the IDE model. The
 * current trigger shortcut is read through a synchronous model call, and editing it is forwarded
 * to the IDE's navigation call. The action id comes from a resource string, and the menu path is
 * fixed text.
 */
using JetBrains.Rider.Model;
using JetBrains.Application;
using JetBrains.Application.Parts;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Options
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderTriggerCTShortcutHelper : Common.Options.DotCoverContinuousTestingOptionsPage.IShortcutHelper
  {
    private readonly DotCoverIdeModel myIdeHost;

    public RiderTriggerCTShortcutHelper(DotCoverIdeModel ideHost)
    {
      myIdeHost = ideHost;
    }

    public string ExplicitActionId
    {
      get { return Resources.Strings.TriggerContinuousTestingActionText; }
    }

    public string ChangeShortcutMenu
    {
      get { return "File | Settings | Keymap"; }
    }

    public string GetShortcut()
    {
      // Sync waits for the model call's reply; Unit.Instance is an argument with no data.
      return myIdeHost.GetTriggerCTShortcut.Sync(JetBrains.Core.Unit.Instance);
    }

    public void NavigateToEditShortcut()
    {
      myIdeHost.NavigateToTriggerCTShortcut();
    }
  }
}
