// Stands in for the IDE backend's provider of shortcut texts that replace an action's own; null keeps it.
using JetBrains.Application.UI.ActionsRevised.Loader;

namespace JetBrains.RdBackend.Common.Features.Actions.AsyncActions.Providers;

public interface IActionShortcutOverrideProvider
{
  string? GetOverridenShortcut(IActionDefWithIdDescriptor action);
}
