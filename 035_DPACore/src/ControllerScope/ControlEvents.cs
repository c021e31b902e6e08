/*
 * Copies session-start and stop-reason notifications from an IClrDataProvider into the settable
 * properties of a ControlEvents instance, which consumers read through its read-only
 * IControlEvents view. Each value is written later on the given SequentialScheduler, not on the
 * notifying thread, and both subscriptions are tied to the given lifetime.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace DPA.Core.ControllerScope
{
  public static class ControlEventsEx
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<IControlEvents>();

    public static void GenerateControlEvents(this IClrDataProvider clrDataProvider, MediatorSessionId sessionId,
                                             ControlEvents controlEvents, SequentialScheduler scheduler,
                                             Lifetime lifetime)
    {
      ourLogger.Verbose($"{nameof(GenerateControlEvents)}, sessionId: {sessionId}");
      clrDataProvider.SessionStarted.Advise(lifetime, sessionStarted =>
      {
        ourLogger.Verbose(
          $"Schedule {nameof(controlEvents.SessionStartedController)} sessionId: {sessionId} {sessionStarted}");
        // The handler returns without waiting, and the property write runs when the scheduler gets
        // to it.
        lifetime.Start(scheduler, () =>
        {
          ourLogger.Verbose($"Set {nameof(controlEvents.SessionStartedController)} sessionId: {sessionId} {sessionStarted}");
          controlEvents.SessionStartedController.Value = sessionStarted;
        }).NoAwait();
      });
      // AdviseNotNull skips null reasons, so this path only ever writes non-null values.
      clrDataProvider.StopReason.AdviseNotNull(lifetime, reason =>
      {
        lifetime.Start(scheduler, () => controlEvents.StopReasonController.Value = reason).NoAwait();
      });
    }
  }

  [UsedImplicitly]
  public class ControlEvents : IControlEvents
  {
    public IReadonlyProperty<SessionStarted> SessionStarted => SessionStartedController;

    public IReadonlyProperty<CollectorSessionStopReason> StopReason => StopReasonController;

    /// <summary>
    /// These public fields are the writable side that GenerateControlEvents sets.
    /// </summary>
    public readonly ViewableProperty<SessionStarted> SessionStartedController = new ViewableProperty<SessionStarted>();

    public readonly ViewableProperty<CollectorSessionStopReason> StopReasonController =
      new ViewableProperty<CollectorSessionStopReason>();
  }
}
