// Stands in for the host platform's action system namespace, which the coverage entry points import without taking a type from it.

namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

public static class ActionSystemMenuNamespace
{
}
