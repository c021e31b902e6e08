// Stands in for the IDE's lazy sequence of the descendants of a syntax tree node of one kind.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.ReSharper.Psi.Tree;

public sealed class TreeNodeEnumerable<T> : IEnumerable<T> where T : ITreeNode
{
  private readonly ITreeNode myRoot;

  public TreeNodeEnumerable(ITreeNode root) => myRoot = root;

  public IReadOnlyList<T> Collect() => this.ToList();

  public IEnumerator<T> GetEnumerator() => All(myRoot).OfType<T>().GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

  private static IEnumerable<ITreeNode> All(ITreeNode node) => node.Children().SelectMany(child => All(child).Prepend(child));
}
