// Stands in for the profiler engine's action: the call tree's context menu.

namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeContextMenu
{
}
