/*
 * A presentation collector host whose methods do nothing. HostIsRunning builds a new property
 * holding true on every read, so subscribers to one instance never see a change.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Util.Logging;
using JetBrains.Util;

namespace DPA.Core.DataCollector.EventPipe
{
  [UsedImplicitly]
  public class EventPipePresentationCollectorHost : IPresentationCollectorHost
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EventPipePresentationCollectorHost>();

    public IReadonlyProperty<bool> HostIsRunning => new ViewableProperty<bool>(true);

    public void RunEtwHost()
    {
    }

    public void ScheduleStatusUpdates()
    {
    }
  }
}
