// Stands in for the host platform's marker of an action that updates on the primary thread.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface INeedMainThreadToUpdateAction
{
}
