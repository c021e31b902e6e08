/*
 * Raises a signal carrying the collector stop reason when a session fails to start.
 */
using DPA.Core.DataCollector;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Processing
{
  public interface ISessionSignals
  {
    ISignal<CollectorSessionStopReason> SessionStartErrorSignal { get; }
  }
}
