// Stands in for the IDE backend's host of the action groups that its UI models show as menus.
namespace JetBrains.IDE.UI;

public class ActionGroupHost
{
}
