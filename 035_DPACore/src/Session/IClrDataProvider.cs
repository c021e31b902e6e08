/*
 * Drives CLR data processing. StartProcessing begins it and OnProcessTerminating reports that the
 * process is terminating, while simple signals mark the end of streaming and rundown. The
 * session-started data and the nullable stop reason are exposed as read-only properties.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Processing;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IClrDataProvider
  {
    void StartProcessing();
    void OnProcessTerminating();
    ISimpleSignal StreamingFinished { get; }
    ISimpleSignal RundownFinished { get; }
    IReadonlyProperty<SessionStarted> SessionStarted { get; }
    /// <summary>
    /// Nullable, so it can hold no value when no stop reason has been set.
    /// </summary>
    IReadonlyProperty<CollectorSessionStopReason?> StopReason { get; }
  }
}
