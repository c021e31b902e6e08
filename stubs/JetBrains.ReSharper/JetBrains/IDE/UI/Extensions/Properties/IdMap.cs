// Stands in for the IDE UI extensions' map that gives backend objects string ids the frontend can send back.
using System.Collections.Generic;

namespace JetBrains.IDE.UI.Extensions.Properties
{
  public class IdMap<T>
  {
    private readonly Dictionary<string, T> myNodes = new Dictionary<string, T>();
    private int myNextId;

    public string AddAndGenerateId(T node)
    {
      lock (myNodes)
      {
        var id = (++myNextId).ToString();
        myNodes[id] = node;
        return id;
      }
    }

    public void RemoveByNode(T node)
    {
      lock (myNodes)
        foreach (var pair in myNodes)
          if (Equals(pair.Value, node))
          {
            myNodes.Remove(pair.Key);
            return;
          }
    }

    public bool TryGetNode(string id, out T node)
    {
      lock (myNodes) return myNodes.TryGetValue(id, out node);
    }
  }
}
