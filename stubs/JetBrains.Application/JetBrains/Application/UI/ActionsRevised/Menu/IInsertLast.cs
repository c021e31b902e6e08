// Stands in for the host platform's marker that puts an action last in a group.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public interface IInsertLast<TGroup>
{
}
