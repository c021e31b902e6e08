/*
 * Submenu, titled from a resource string, that gathers the exclude-by actions.
 */
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [ActionGroup(ActionGroupInsertStyles.Submenu,
    TextResourceType = typeof(Strings), TextResourceName = nameof(Strings.Ignore_ExcludeFromIssueListActionGroupText))]
  public class ExcludeFromIssueListGroup : IAction
  {
    /// <summary>
    /// The entries are listed in order: exclude by process, module, type and method, then a
    /// separator, then the action that opens the filtering settings page.
    /// </summary>
    public ExcludeFromIssueListGroup(ExcludeByProcessAction excludeByProcessAction,
                                     ExcludeByModuleAction excludeByModuleAction,
                                     ExcludeByTypeAction excludeByTypeAction,
                                     ExcludeByMethodAction excludeByMethodAction,
                                     Separator separator,
                                     ShowFilterSettingsAction showFilterSettingsAction) { }
  }
}
