/*
 * Keeps per-method allocation sizes in a ring of time buckets, where index 0 is the newest bucket
 * and the last index is the oldest. AddAllocation shifts the ring as time passes and files each
 * size by its age. GetMaxAllocation sums the buckets that cover a time window and reports the name
 * with the largest total.
 */
namespace DPA.Monitoring.Services.EventHandlers.GcPressure;

using System;
using System.Collections.Generic;
using System.Linq;
using Core.Util;

public class AllocationCounters
{
  public bool IsIssue { get; set; }

  private class AllocationCounter
  {
    public readonly string TypeName;
    public long Size;

    public AllocationCounter(string name)
    {
      TypeName = name;
    }
  }

  private readonly TimeSpan myBucketDuration;
  /// <summary>
  /// Holds one map per bucket, keyed by method id. The bucket count is the total duration divided
  /// by the bucket duration, rounded up, so 10 s with 3 s buckets gives 4.
  /// </summary>
  private readonly Dictionary<ulong, AllocationCounter>[] myCounters;
  private DateTime myPreviousShift;

  public AllocationCounters(DateTime now, TimeSpan totalDuration, TimeSpan bucketDuration)
  {
    myBucketDuration = bucketDuration;
    var count = (int)Math.Ceiling(totalDuration.TotalMilliseconds / bucketDuration.TotalMilliseconds);
    myCounters = Enumerable.Range(0, count).Select(_ => new Dictionary<ulong, AllocationCounter>()).ToArray();
    myPreviousShift = now;
  }

  public void AddAllocation(DateTime now, DateTime time, ulong method, string name, long size)
  {
    // Shifts the ring by at most one bucket per call: the oldest map moves to slot 0 and is
    // emptied to take new data.
    if (now > myPreviousShift + myBucketDuration)
    {
      var last = myCounters[^1];
      for (var index = myCounters.Length - 2; index >= 0; index--)
      {
        myCounters[index + 1] = myCounters[index];
      }

      myCounters[0] = last;
      // While IsIssue is set, the oldest totals are folded into the new oldest bucket instead of
      // being lost.
      if (IsIssue)
      {
        var lastCounter = myCounters[^1];
        foreach (var keyValue in last)
        {
          if (lastCounter.TryGetValue(keyValue.Key, out var existingCounter))
          {
            existingCounter.Size += keyValue.Value.Size;
          }
          else
          {
            lastCounter.Add(keyValue.Key, keyValue.Value);
          }
        }
      }

      last.Clear();
      myPreviousShift = now;
    }

    // The bucket index is the allocation's age divided by the bucket duration, floored. With 1 s
    // buckets, an allocation 2.5 s old lands in bucket 2. Ages past the last bucket are ignored,
    // and future times go to bucket 0.
    var intervalStart = (int)Math.Floor((now - time).TotalMilliseconds / myBucketDuration.TotalMilliseconds);
    if (intervalStart >= myCounters.Length)
    {
      return;
    }

    if (intervalStart < 0)
    {
      intervalStart = 0;
    }

    var counters = myCounters[intervalStart];
    if (!counters.TryGetValue(method, out var counter))
    {
      counter = new AllocationCounter(name);
      counters.Add(method, counter);
    }

    counter.Size += size;
  }

  public GcPayload GetMaxAllocation(DateTime now, DateTime from, DateTime to)
  {
    // Maps the window to bucket indices by age: 'to' gives the first index and 'from' gives the
    // last, capped at the array length. For example, ages of 1 s and 3.5 s with 1 s buckets take
    // buckets 1 to 3. A window older than every bucket returns default.
    var intervalStart = (int)Math.Floor((now - to).TotalMilliseconds / myBucketDuration.TotalMilliseconds);
    var intervalEnd = (int)Math.Min(myCounters.Length, Math.Floor((now - from).TotalMilliseconds / myBucketDuration.TotalMilliseconds));
    if (intervalStart >= myCounters.Length)
    {
      return default;
    }

    var triggerMethodId = myCounters.Skip(intervalStart).Take(intervalEnd - intervalStart + 1)
      .SelectMany(x => x).GroupBy(x => x.Key)
      .Select(x => new { Name = x.First().Value.TypeName, Total = x.Sum(y => y.Value.Size) })
      .OrderByDescending(x => x.Total).FirstOrDefault()?.Name;
    var triggerMethod = IssueTypeNameConverter.Convert(triggerMethodId, false);
    var triggerNamespace = IssueTypeNameConverter.GetNamespace(triggerMethodId);
    return new GcPayload(triggerMethodId, triggerMethod, triggerNamespace);
  }
}
