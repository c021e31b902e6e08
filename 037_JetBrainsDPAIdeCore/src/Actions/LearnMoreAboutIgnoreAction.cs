/*
 * Menu entry that opens product help at the DpaHelpFiltering topic through the HelpSystem
 * component.
 */
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.Help;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Help;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_LearnMoreActionText), DefaultShortcutText = "")]
  public class LearnMoreAboutIgnoreAction : IExecutableAction
  {
    public bool Update(IDataContext context, JetBrains.Application.UI.Actions.ActionPresentation presentation,
      JetBrains.Application.UI.Actions.DelegateUpdate nextUpdate)
    {
      // Update allows the entry only when a HelpSystem can be resolved from the context.
      return context.TryGetComponent<HelpSystem>() != null;
    }

    public void Execute(IDataContext context, JetBrains.Application.UI.Actions.DelegateExecute nextExecute)
    {
      // Execute uses GetComponent and relies on Update having found the component.
      var ownerComponent = context.GetComponent<HelpSystem>();
      ownerComponent.ShowProductHelp(HelpId.DpaHelpFiltering, "");
    }
  }
}
