// Stands in for the profiler libraries' node of a snapshot's call tree: a function, the time under it and its calls.
using System.Collections.Generic;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

namespace JetBrains.DotTrace.DataStructures.CallTree.Backend;

public sealed class CallTreeNode : ICallTreeNodeViewModel
{
  public CallTreeNode(string name, Maybe<FunctionUIDm> fuid)
  {
    NamePair = name;
    Fuid = fuid;
  }

  public Maybe<FunctionUIDm> Fuid { get; }

  public string NamePair { get; }

  public bool IsPrefixNode => false;

  public TimePayload Payload { get; set; }

  public List<CallTreeNode> Calls { get; } = new();

  public IReadOnlyList<ICallTreeNodeViewModel> Children => Calls;
}
