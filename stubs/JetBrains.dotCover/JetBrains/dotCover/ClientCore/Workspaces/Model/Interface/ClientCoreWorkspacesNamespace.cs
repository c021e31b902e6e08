// Stands in for the coverage engine's namespace JetBrains.dotCover.ClientCore.Workspaces.Model.Interface, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;

public static class ClientCoreWorkspacesNamespace
{
}
