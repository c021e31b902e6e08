// Stands in for the viewable-collections library's IScheduler: a place where actions are queued to run.
using System;

namespace JetBrains.Collections.Viewable
{
  public interface IScheduler
  {
    bool IsActive { get; }

    bool OutOfOrderExecution { get; }

    void Queue(Action action);
  }
}
