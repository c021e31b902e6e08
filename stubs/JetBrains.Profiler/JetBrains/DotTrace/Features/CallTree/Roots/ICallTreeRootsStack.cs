// Stands in for the profiler engine's stack of call-tree roots: whether the roots have backtraces and whether the tree shows them.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.CallTree.Roots;

public interface ICallTreeRootsStack
{
  IDataProvider<bool> HasBacktraces { get; }
  IDataProvider<bool> IsBacktrace { get; }
  // Shows the roots' backtraces (true) or their calls (false).
  void ChangeDirection(bool isBacktrace);
}
