/*
 * Presentation-side view of the collector host: its running state, a call to start it, and
 * scheduled status checks.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector
{
    public interface IPresentationCollectorHost
    {
        IReadonlyProperty<bool> HostIsRunning { get; }

        void RunEtwHost();

        void ScheduleStatusUpdates();
    }
}
