// Stands in for the profiler libraries' call tree of an opened snapshot, as its view shows it.
using System.Collections.Generic;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Core.API;

namespace JetBrains.DotTrace.DataStructures.CallTree.Backend;

public interface ICallTree : ICallTreeFacade
{
  // The functions on the path from the root down to the tree's shown root (empty for the whole tree).
  FunctionUIDm[] RootPrefix { get; }

  // The nodes at the top: the threads in a sampled snapshot.
  IReadOnlyList<ICallTreeNodeViewModel> Roots { get; }

  // Whether the tree shows callers (a back trace) instead of callees.
  bool IsBacktrace { get; }
}
