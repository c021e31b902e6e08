// Stands in for the profiler libraries' context menu of the call tree.
namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeContextMenu
{
}
