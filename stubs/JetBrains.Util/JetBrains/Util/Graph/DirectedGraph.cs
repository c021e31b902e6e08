// Stand-in for the platform's directed graph: nodes and the edges added between them.
using System.Collections.Generic;

namespace JetBrains.Util.Graph
{
  public class DirectedGraph<T>
  {
    private readonly Dictionary<T, List<T>> myOutgoing = new();

    /// <summary>Adds an edge from <paramref name="from"/> to <paramref name="to"/>.</summary>
    public void AddDependency(T from, T to)
    {
      if (!myOutgoing.TryGetValue(from, out var targets))
        myOutgoing[from] = targets = new List<T>();
      targets.Add(to);
    }

    /// <summary>The nodes that the node's edges lead to; none for a node without edges.</summary>
    public IEnumerable<T> TryGetOutgoing(T node) => myOutgoing.TryGetValue(node, out var targets) ? targets : System.Array.Empty<T>();
  }
}
