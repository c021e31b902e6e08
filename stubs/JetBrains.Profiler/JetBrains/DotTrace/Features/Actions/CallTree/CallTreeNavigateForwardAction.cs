// Stands in for the profiler libraries' snapshot-view action that goes forward in the call tree's navigation.
namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeNavigateForwardAction
{
}
