// Stands in for the IDE's bulb menu item of an intention: its text, and running its action on the editor.
using JetBrains.Application.UI.Controls.BulbMenu.Items;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.QuickFixes;
using JetBrains.TextControl;

namespace JetBrains.ReSharper.Feature.Services.Intentions;

public static class IntentionActionEx
{
  public static BulbMenuItem ToBulbMenuItem(this IntentionAction intention, ISolution solution, ITextControl textControl) =>
    new(intention.BulbAction.Text, () => (intention.BulbAction as QuickFixBase)?.Execute(solution, textControl));
}
