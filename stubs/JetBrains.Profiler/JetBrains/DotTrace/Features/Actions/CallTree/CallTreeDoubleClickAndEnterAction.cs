// Stands in for the profiler libraries' snapshot-view action that opens the call tree's selected function.
namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeDoubleClickAndEnterAction
{
}
