// Stands in for the host platform's grouping event usable from any thread: incoming firings make one outgoing firing; the wait is not kept here, each firing goes out at once.
using System;
using System.Threading.Tasks;
using JetBrains.Application.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public class FreeThreadedGroupingEvent
{
  private readonly Lifetime myLifetime;
  private readonly Func<Task>? myAction;
  private Task myLast = Task.CompletedTask;

  public FreeThreadedGroupingEvent(Lifetime lifetime, TaskHost tasks)
  {
    myLifetime = lifetime;
  }

  public FreeThreadedGroupingEvent(Lifetime lifetime, TaskHost tasks, GroupingEventProlongation prolongation, TimeSpan waitTime, Func<Task> action)
    : this(lifetime, tasks)
  {
    WaitTime = waitTime;
    myAction = action;
  }

  public TimeSpan WaitTime { get; set; }

  public bool DontBlockLifetimeTerminationOnOutgoingSignal { get; set; }

  public ISimpleSignal Outgoing { get; } = new SimpleSignal("Outgoing");

  public void FireIncoming() => FireOutgoing();

  public void FireOutgoing(bool sync = false, bool force = false)
  {
    if (!myLifetime.IsAlive) return;
    if (myAction != null) myLast = myAction();
    Outgoing.Fire();
  }

  public GroupingEventStatus GetStatus() => myLast.IsCompleted ? GroupingEventStatus.AllActivitiesFinished : GroupingEventStatus.Running;
}
