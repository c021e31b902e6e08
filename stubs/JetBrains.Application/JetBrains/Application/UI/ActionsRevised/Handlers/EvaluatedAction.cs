// Stands in for the host platform's action evaluated for a data context; none of its members are called.
namespace JetBrains.Application.UI.ActionsRevised.Handlers;

public sealed class EvaluatedAction
{
}
