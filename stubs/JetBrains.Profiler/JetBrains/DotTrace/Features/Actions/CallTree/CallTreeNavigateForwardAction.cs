// Stands in for the profiler engine's action: the call tree's step forward to the next root.

namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeNavigateForwardAction
{
}
