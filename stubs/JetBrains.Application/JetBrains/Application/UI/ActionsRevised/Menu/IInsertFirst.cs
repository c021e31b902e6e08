// Stands in for the host platform's marker that puts an action first in a group.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IInsertFirst<TGroup>
{
}
