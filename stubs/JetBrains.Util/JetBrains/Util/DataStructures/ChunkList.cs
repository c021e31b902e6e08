// Stands in for the platform's chunked list: items by index, grown with Extend to a count filled with defaults.
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures
{
  public class ChunkList<T>
  {
    private readonly List<T> myItems = new List<T>();

    public ChunkList(bool useMemoryBarrier)
    {
    }

    public ChunkList(bool expandNotViaAppend, int maxCount, int chunkSize)
    {
    }

    public ChunkList(int chunkPower, int chunkSize)
    {
    }

    public int Count => myItems.Count;

    public T this[int index]
    {
      get => myItems[index];
      set => myItems[index] = value;
    }

    public void Extend(int count)
    {
      while (myItems.Count < count)
        myItems.Add(default);
    }
  }
}
