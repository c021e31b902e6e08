// Stands in for the namespace JetBrains.Application.UI.ActionsRevised, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.Application.UI.ActionsRevised;

public static class ActionsRevisedNamespace
{
}
