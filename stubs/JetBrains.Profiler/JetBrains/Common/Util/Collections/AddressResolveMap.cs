// Stands in for the profiler libraries' map from code address ranges to values, aware of when each range was loaded.
using System.Collections.Generic;

namespace JetBrains.Common.Util.Collections
{
  public class AddressResolveMap
  {
    private readonly List<(Interval Interval, uint Since)> myIntervals = new List<(Interval, uint)>();

    public readonly struct Interval
    {
      public Interval(ulong start, uint size, int value)
      {
        Start = start;
        Size = size;
        Value = value;
      }

      public ulong Start { get; }
      public uint Size { get; }
      public int Value { get; }
    }

    /// <summary>The range holds from call-tree node <paramref name="since"/> on.</summary>
    public void Insert(ulong start, uint size, uint since, int value) => myIntervals.Add((new Interval(start, size, value), since));

    /// <summary>The latest range loaded by the node that holds the address.</summary>
    public bool TryGetInterval(ulong address, uint callTreeNodeIndex, out Interval interval)
    {
      interval = default;
      var found = false;
      var since = 0u;
      foreach (var (candidate, candidateSince) in myIntervals)
        if (address >= candidate.Start && address - candidate.Start < candidate.Size && candidateSince <= callTreeNodeIndex && (!found || candidateSince >= since))
        {
          interval = candidate;
          since = candidateSince;
          found = true;
        }
      return found;
    }
  }
}
