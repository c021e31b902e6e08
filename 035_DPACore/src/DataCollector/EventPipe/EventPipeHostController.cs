/*
 * A host controller whose IsHostRunning property starts as true and whose three host-management
 * methods throw NotImplementedException when called.
 */
using System;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector.EventPipe
{
  public class EventPipeHostController : IHostController
  {
    public IReadonlyProperty<bool> IsHostRunning { get; } = new ViewableProperty<bool>(true);

    public void RunEtwHost()
    {
      throw new NotImplementedException(nameof(EventPipeHostController) + "." + nameof(RunEtwHost));
    }

    public void UpdateIsRunning()
    {
      throw new NotImplementedException(nameof(EventPipeHostController) + "." + nameof(UpdateIsRunning));
    }

    public void ScheduleStatusUpdates()
    {
      throw new NotImplementedException(nameof(EventPipeHostController) + "." + nameof(ScheduleStatusUpdates));
    }
  }
}
