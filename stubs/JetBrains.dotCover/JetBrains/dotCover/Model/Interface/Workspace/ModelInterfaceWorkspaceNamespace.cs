// Stands in for the coverage engine's namespace JetBrains.dotCover.Model.Interface.Workspace, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.Model.Interface.Workspace;

public static class ModelInterfaceWorkspaceNamespace
{
}
