// Stands in for the host platform's action namespace, which the entry points import without taking a type from it.

namespace JetBrains.Application.UI.Actions;

public static class ActionsNamespace
{
}
