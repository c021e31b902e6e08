/*
 * Lets a JetBrains signal carry a ulong timestamp with each value, so subscribers take either the
 * bare value or the timestamped pair.
 */
using System;
using DPA.Core.DataCollector.Dal;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Session
{
  public class SignalWithTimestamp<T> : Signal<EventWithTimestamp<T>>, ISignalWithTimestamp<T>
  {
    public SignalWithTimestamp([NotNull] string id) : base(id)
    {}
    
    public void Fire(ulong timestamp, T value)
    {
      // The argument order flips here: Fire takes the timestamp first, but the event is built
      // value first.
      base.Fire(new EventWithTimestamp<T>(value, timestamp));
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      // Drops the timestamp before calling the handler.
      base.Advise(lifetime, (args) => handler(args.Event));
    }

    public void AdviseWithTimestamp(Lifetime lifetime, Action<EventWithTimestamp<T>> handler)
    {
      base.Advise(lifetime, handler);
    }
  }

  public static class SignalWithTimestampEx
  {
    public static void FlowInto<T>(this ISignalWithTimestamp<T> source, Lifetime lifetime, ISignalWithTimestamp<T> target)
    {
      // Forwards each source event to the target with its original timestamp while the lifetime
      // lasts.
      source.AdviseWithTimestamp(lifetime, (EventWithTimestamp => target.Fire(EventWithTimestamp.Timestamp, EventWithTimestamp.Event)));
    }
    
    public static void Fire<T>(this ISignalWithTimestamp<T> target, EventWithTimestamp<T> @event)
    {
      target.Fire(@event.Timestamp, @event.Event);
    }
  }
}
