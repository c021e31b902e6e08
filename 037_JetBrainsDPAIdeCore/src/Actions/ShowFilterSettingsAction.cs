/*
 * Menu entry that opens the options dialog on the DPA filtering page.
 */
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Options.OptionsDialog;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_ShowFilteringSettingsActionText), DefaultShortcutText = "")]
  public class ShowFilterSettingsAction : IExecutableAction
  {
    public bool Update(IDataContext context, JetBrains.Application.UI.Actions.ActionPresentation presentation,
      JetBrains.Application.UI.Actions.DelegateUpdate nextUpdate)
    {
      // The entry is enabled only when an IOptionsDialogViewOwner can be resolved from the
      // context. Execute then fetches it with GetComponent, which relies on this check.
      return context.TryGetComponent<IOptionsDialogViewOwner>() != null;
    }

    public void Execute(IDataContext context, JetBrains.Application.UI.Actions.DelegateExecute nextExecute)
    {
      var ownerComponent = context.GetComponent<IOptionsDialogViewOwner>();
      // The dialog selects its page by this id string, so the string must equal the filtering
      // page's registered id.
      ownerComponent.Show(new OptionsDialogParameters { Page = "IdeDpaFilteringPageId" });
    }
  }
}
