// Stands in for the protocol framework's map that gives backend objects string ids the frontend can send back.
using System.Collections.Generic;

namespace JetBrains.Platform.RdFramework.Impl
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

    public bool TryGetNode(string id, out T node)
    {
      lock (myNodes) return myNodes.TryGetValue(id, out node);
    }
  }
}
