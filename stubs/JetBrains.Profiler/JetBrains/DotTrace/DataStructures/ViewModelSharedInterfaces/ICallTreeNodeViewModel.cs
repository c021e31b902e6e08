// Stands in for the profiler libraries' node of a call tree's view.
using System.Collections.Generic;
using JetBrains.Common.Util;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

public interface ICallTreeNodeViewModel
{
  // The node's function; nothing for a node that stands for no function (a thread, a folded group).
  Maybe<FunctionUIDm> Fuid { get; }

  // The node's function signature as it is copied.
  string NamePair { get; }

  // The time spent in the node's function and its calls here.
  TimePayload Payload { get; }

  IReadOnlyList<ICallTreeNodeViewModel> Children { get; }

  // Whether the node lies on the path above the shown root.
  bool IsPrefixNode { get; }
}
