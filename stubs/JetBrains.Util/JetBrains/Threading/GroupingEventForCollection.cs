// Stands in for the platform's batching of a collection's changes: adds and removes queue up and reach the target collection together when the grouping event goes out.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Threading;

public class GroupingEventForCollection<T>
{
  private readonly List<Action<IList<T>>> myPending = new();
  private readonly GroupingEvent myEvent;

  public GroupingEventForCollection(Lifetime lifetime, Func<Lifetime, GroupingEvent> createEvent)
  {
    myEvent = createEvent(lifetime);
    myEvent.Outgoing.Advise(lifetime, Flush);
  }

  public IViewableList<T> TargetCollection { get; set; }

  /// <summary>Runs after each batch has reached the target collection.</summary>
  public Action AfterOutgoingEvent { get; set; }

  public void EnqueueAdd(T item) => Enqueue(target => target.Add(item));

  public void EnqueueRemoveAll(Predicate<T> match) => Enqueue(target =>
  {
    for (var i = target.Count - 1; i >= 0; i--)
      if (match(target[i])) target.RemoveAt(i);
  });

  private void Enqueue(Action<IList<T>> change)
  {
    lock (myPending) myPending.Add(change);
    myEvent.FireIncoming();
  }

  private void Flush()
  {
    Action<IList<T>>[] changes;
    lock (myPending)
    {
      changes = myPending.ToArray();
      myPending.Clear();
    }
    foreach (var change in changes) change(TargetCollection);
    AfterOutgoingEvent?.Invoke();
  }
}
