// Stands in for the profiler libraries' namespace tree of a snapshot's functions, built from their full names ("Ns.Type+Nested.Method", nested types under their type); also the tree's builder and the functions' navigation info.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Metadata.Navigation;
using JetBrains.Common.Util.SignatureTree;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;

namespace JetBrains.DotTrace.Features.NamespaceTree;

public class SnapshotNamespaceTree : ISnapshotNamespaceTree, INamespaceTreeBuildingManager, INavigationInfoProviderMerged
{
  private sealed class Node : INamespaceTreeNode
  {
    public string Name { get; init; } = "";
    public string FullName { get; init; } = "";
    public FunctionUIDm? Fuid { get; init; }
    public List<INamespaceTreeNode> Children { get; } = new();
    IReadOnlyList<INamespaceTreeNode> INamespaceTreeNode.Children => Children;
  }

  private readonly Dictionary<string, List<Node>> myByFullName = new();
  private readonly Dictionary<ulong, string> myFunctions = new();

  /// <summary>Function i of the list gets the id i + 1.</summary>
  public SnapshotNamespaceTree(IEnumerable<string> functionFullNames)
  {
    var root = new Node();
    foreach (var function in functionFullNames)
    {
      myFunctions[(ulong) myFunctions.Count + 1] = function;
      // Nested types are children of their type: "Ns.Type+<>c.M" is Ns, Type, <>c, M.
      var parts = function.Split('.', '+');
      var parent = root;
      for (var i = 0; i < parts.Length; i++)
      {
        var fullName = function.Substring(0, parts.Take(i + 1).Sum(p => p.Length) + i);
        var last = i == parts.Length - 1;
        var node = last ? null : parent.Children.OfType<Node>().FirstOrDefault(n => n.Fuid == null && n.Name == parts[i]);
        if (node == null)
        {
          node = new Node { Name = parts[i], FullName = fullName, Fuid = last ? new FunctionUIDm((ulong) myFunctions.Count) : null };
          parent.Children.Add(node);
          if (!myByFullName.TryGetValue(fullName, out var list))
            myByFullName[fullName] = list = new List<Node>();
          list.Add(node);
        }
        parent = node;
      }
    }
  }

  public IEnumerable<INamespaceTreeNode>? GetNodes(string fullName) => myByFullName.TryGetValue(fullName, out var nodes) ? nodes : null;

  public void ExecuteWithNamespaceTree(Action<ISnapshotNamespaceTree> action) => action(this);

  public CallTreeNavigationInfo? GetNavigationInfo(FunctionUIDm fuid)
  {
    if (!myFunctions.TryGetValue(fuid.Id, out var function))
      return null;
    var dot = function.LastIndexOf('.');
    return dot < 0 ? null : new CallTreeNavigationInfo(function.Substring(0, dot), function.Substring(dot + 1));
  }
}
