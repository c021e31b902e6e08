// Stands in for the host platform's factory of grouping events.
using System;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace JetBrains.Application.Threading;

public class GroupingEvents
{
  public GroupingEvent CreateEvent(Lifetime lifetime, string name, TimeSpan waitTime, Rgc guard, Action action) =>
    new(lifetime, name, waitTime, action);

  /// <summary>The events guarded as the given kind of primary-thread guard; the guard is not modelled here.</summary>
  public GroupingEvents this[Rgc guard] => this;

  public GroupingEvent CreateEvent(Lifetime lifetime, string name, TimeSpan waitTime, Action? action) => new(lifetime, name, waitTime, action);

  public GroupingEvent CreateEvent(Lifetime lifetime, string name, TimeSpan waitTime) => new(lifetime, name, waitTime, null);
}
