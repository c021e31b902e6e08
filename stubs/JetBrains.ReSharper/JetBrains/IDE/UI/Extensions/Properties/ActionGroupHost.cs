// Stands in for the IDE's host of the action groups that the frontend shows as menus of a control.
using JetBrains.ProjectModel;

namespace JetBrains.IDE.UI.Extensions.Properties;

[SolutionComponent]
public class ActionGroupHost
{
}
