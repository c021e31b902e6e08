// Stands in for the platform's grouping event: incoming firings within the wait time make one outgoing firing; the wait is not kept here, each firing goes out at once.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Threading;

public class GroupingEvent
{
  private readonly Lifetime myLifetime;

  public GroupingEvent(Lifetime lifetime, string name, TimeSpan waitTime, Action? action)
  {
    myLifetime = lifetime;
    Name = name;
    WaitTime = waitTime;
    Incoming.Advise(lifetime, _ => FireOutgoing());
    if (action != null) Outgoing.Advise(lifetime, _ => action());
  }

  public string Name { get; }

  public TimeSpan WaitTime { get; set; }

  public ISimpleSignal Incoming { get; } = new SimpleSignal("Incoming");

  public ISimpleSignal Outgoing { get; } = new SimpleSignal("Outgoing");

  public void FireIncoming() => Incoming.Fire();

  public void FireIncomingDontProlongate() => Incoming.Fire();

  // Nothing waits to go out here.
  public void CancelIncoming()
  {
  }

  public void FireOutgoing(bool sync = false, bool force = false)
  {
    if (myLifetime.IsAlive) Outgoing.Fire();
  }
}
