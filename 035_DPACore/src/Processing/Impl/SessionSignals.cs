/*
 * Holds one signal per instance, through which a session start error is announced with the
 * collector's stop reason.
 */
using JetBrains.Collections.Viewable;
using DPA.Core.DataCollector;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  using JetBrains.Annotations;

  // do not remove, used in Component model
  [UsedImplicitly]
  public class SessionSignals : ISessionSignals
  {
    public ISignal<CollectorSessionStopReason> SessionStartErrorSignal { get; } = new Signal<CollectorSessionStopReason>();
  }
}
