// Stands in for the profiler engine's action: the call tree's step back to the previous root.

namespace JetBrains.DotTrace.Features.Actions.CallTree;

public class CallTreeNavigateBackAction
{
}
