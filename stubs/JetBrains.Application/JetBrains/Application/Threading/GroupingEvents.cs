// Stands in for the host platform's factory of grouping events.
using System;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace JetBrains.Application.Threading;

public class GroupingEvents
{
  public GroupingEvent CreateEvent(Lifetime lifetime, string name, TimeSpan waitTime, Rgc guard, Action action) =>
    new(lifetime, name, waitTime, action);
}
