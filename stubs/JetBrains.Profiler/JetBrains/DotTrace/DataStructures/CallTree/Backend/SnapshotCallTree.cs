// Stands in for the profiler libraries' call tree of a sampled snapshot: the threads at the top, under each the calls
// merged from the profiler stand-in's stacks ("thread;outer;inner" and the time spent in the innermost function).
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

namespace JetBrains.DotTrace.DataStructures.CallTree.Backend;

[SnapshotComponent]
public sealed class SnapshotCallTree : ICallTree, IDataContainer<ICallTree>
{
  public SnapshotCallTree(RecentSnapshot snapshot)
  {
    var roots = new List<CallTreeNode>();
    var functions = new Dictionary<string, FunctionUIDm>();
    foreach (var (stack, time) in snapshot.Info.Stacks)
    {
      var level = roots;
      var frames = stack.Split(';');
      for (var i = 0; i < frames.Length; i++)
      {
        var node = level.FirstOrDefault(n => n.NamePair == frames[i]);
        if (node == null)
        {
          // A thread is no function; each function gets its id when first met.
          var fuid = i == 0 ? Maybe<FunctionUIDm>.Nothing : functions.TryGetValue(frames[i], out var id) ? id : functions[frames[i]] = new FunctionUIDm((ulong) functions.Count + 1);
          level.Add(node = new CallTreeNode(frames[i], fuid));
        }
        node.Payload = new TimePayload(node.Payload.Value + time);
        level = node.Calls;
      }
    }
    Roots = roots.OrderByDescending(r => r.Payload.Value).ToList();
  }

  public IReadOnlyList<ICallTreeNodeViewModel> Roots { get; }

  public FunctionUIDm[] RootPrefix { get; } = new FunctionUIDm[0];

  public bool IsBacktrace => false;

  ICallTree IDataContainer<ICallTree>.Data => this;
}
