/*
 * Accumulates waiting time into a tree of payloads: a root, one child per hotspot, and one
 * grandchild per call tree index under that hotspot. Each sample is added at the grandchild and
 * passed up through every parent, so each node's Duration is the sum of its descendants, and
 * Percent compares a node with its parent. Each node also folds sample tick intervals into time
 * ranges, joining gaps of at most 10 ms and keeping the newest range open until ClipToRange
 * publishes it in Ranges.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DPA.Core.DataSessionScope;
using JetBrains.Annotations;
using JetBrains.Collections;

namespace DPA.Monitoring.Services.EventHandlers
{
  public class HotspotsPayload : IComparable<HotspotsPayload>
  {
    public readonly ulong TimerResolution;

    private const int MillisecondsToJoin = 10;
    private const int MillisecondsToClip = 300;

    private readonly HotspotsPayload                   myParent;
    private readonly Dictionary<int, HotspotsPayload>  myCallStacks;
    private          ImmutableList<HotspotRange>       myRange;
    private          HotspotRange                      myLastRange; //Uncompleted item

    private TimeSpan myPayload;

    public HotspotsPayload(ulong timerResolution)
    {
      TimerResolution = timerResolution;
      myCallStacks    = new Dictionary<int, HotspotsPayload>();
      myRange         = ImmutableList<HotspotRange>.Empty;
    }

    private HotspotsPayload(HotspotsPayload parent)
      : this(parent.TimerResolution)
    {
      myParent = parent;
    }

    public HotspotsPayload CreateChild()
    {
      return new HotspotsPayload(this);
    }

    public void Append(ulong start, ulong end, int treeIndex)
    {
      if (!myCallStacks.TryGetValue(treeIndex, out var child))
      {
        myCallStacks.Add(treeIndex, child = CreateChild());
      }

      var delta = end - start;
      // Converts timer ticks to TimeSpan ticks of 100 ns: with a resolution of 1,000,000 per
      // second, a delta of 5,000 becomes 50,000, that is 5 ms.
      child.Append(start, end, TimeSpan.FromTicks((long)((delta * 10000000) / TimerResolution)));
    }

    private void Append(ulong start, ulong end, TimeSpan delta)
    {
      myParent?.Append(start, end, delta);
      myPayload += delta;
      ProcessRange(start, end);
    }

    private void ProcessRange(ulong start, ulong end)
    {
      if (!myLastRange.IsValid())
      {
        myLastRange = new HotspotRange(start, end);
      }
      else if (((start - myLastRange.End) * 1000) / TimerResolution > MillisecondsToJoin)
      {
        myRange = myRange.Add(myLastRange);
        myLastRange = new HotspotRange(start, end);
      }
      else
      {
        myLastRange = myLastRange with { End = end };
      }
    }

    public void ClipToRange(ulong lastKnownTick)
    {
      void Clip()
      {
        myRange = myRange.Add(myLastRange);
        myLastRange = default(HotspotRange);
      }

      if (!myLastRange.IsValid())
      {
        return;
      }

      // The first range is published at once; later ones stay open unless they are longer than 300
      // ms or ended more than 300 ms before lastKnownTick, so a short, recent range can still
      // grow.
      if (myRange.IsEmpty)
      {
        Clip();
      }
      else if (((myLastRange.End - myLastRange.Start) * 1000) / TimerResolution > MillisecondsToClip)
      {
        Clip();
      }
      else if (((lastKnownTick - myLastRange.End) * 1000) / TimerResolution > MillisecondsToClip)
      {
        Clip();
      }
    }

    public int CompareTo(HotspotsPayload other)
    {
      if (ReferenceEquals(this, other))
        return 0;

      if (other == null)
        return 1;

      return myPayload.CompareTo(other.myPayload);
    }

    public override string ToString()
    {
      return ToString(null);
    }
    public string ToString([CanBeNull] IHotspotsMetadata metadata, bool printChildren = false)
    {
      var builder = new StringBuilder();
      builder.Append($"{myPayload}");
      if (myParent != null)
        builder.Append($" ({Percent:P})");

      if (!printChildren || myCallStacks.Count <= 0)
        return builder.ToString();
      
      builder.AppendLine();
      builder.Append($"Callstacks ({myCallStacks.Count}):\n");
      foreach (var (key, value) in myCallStacks.Sort((a, b) => b.Value.CompareTo(a.Value)))
      {
        var name = metadata != null ? metadata.GetStackTraceMetadata(key) : key.ToString();
        builder.AppendFormat("\t{0}: {1}\n", value, name);
      }

      return builder.ToString();
    }

    public IReadOnlyCollection<HotspotRange> Ranges => myRange;
    public double Percent => myPayload.TotalSeconds / myParent.myPayload.TotalSeconds;

    public TimeSpan Duration => myPayload;
  }
}
