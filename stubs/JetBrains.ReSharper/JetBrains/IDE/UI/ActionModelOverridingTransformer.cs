// Stands in for the IDE backend's transformer of the action descriptions sent to the frontend: by default an action keeps its own shortcut.
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Rider.Model;

namespace JetBrains.IDE.UI;

public class ActionModelOverridingTransformer : ActionModelTransformer
{
  public ActionModelOverridingTransformer(IconHostBase iconHost)
  {
  }

  protected virtual ActionDescriptionModel TransformAction(IActionDefWithId actionWithId) => new(actionWithId.ActionId, null);

  protected ActionDescriptionModel Override(IActionDefWithId actionWithId, string? shortcutText = null) =>
    new(actionWithId.ActionId, shortcutText);
}
