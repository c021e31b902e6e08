/*
 * Keeps at most a fixed number of suspicions, kept in order by Metric using a binary-search
 * insert. Once the list overflows, the entry past the limit is removed. The metric of the new last
 * entry then becomes the cut-off for later additions.
 */
using System.Collections.Generic;
using DPA.Core.Model.Session;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.Session.Impl
{
  public class LimitedSuspicionList
  {
    private readonly int mySuspicionCountLimit;
    private readonly List<Suspicion> mySuspicions = new List<Suspicion>();
    /// <summary>
    /// Starts at 0, so suspicions with a negative Metric are skipped even before the list fills.
    /// </summary>
    private long myCurrentThreshold;

    public LimitedSuspicionList(int suspicionCountLimit)
    {
      mySuspicionCountLimit = suspicionCountLimit;
      myCurrentThreshold = 0;
    }

    public void Add([NotNull] Suspicion suspicion)
    {
      // Equal metrics still pass and are inserted.
      if (suspicion.Metric < myCurrentThreshold)
        return;

      var index =
        mySuspicions.BinarySearch(left => suspicion.Metric.CompareTo(left.Metric));
      // A negative result is the bitwise complement of the insertion point.
      if (index < 0)
        index = ~index;
      mySuspicions.Insert(index, suspicion);
      if (mySuspicions.Count > mySuspicionCountLimit)
      {
        mySuspicions.RemoveAt(mySuspicionCountLimit);
        myCurrentThreshold = mySuspicions[mySuspicions.Count - 1].Metric;
      }
    }

    /// <summary>
    /// Exposes the internal list itself, so changes made through it affect later Add calls.
    /// </summary>
    public List<Suspicion> Suspicions => mySuspicions;
  }
}
