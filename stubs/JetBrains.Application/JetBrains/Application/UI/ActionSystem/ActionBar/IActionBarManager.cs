// Stands in for the host platform's manager of action bars (toolbars); none of its members are called.
namespace JetBrains.Application.UI.ActionSystem.ActionBar;

public interface IActionBarManager
{
}
