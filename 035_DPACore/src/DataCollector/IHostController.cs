/*
 * Controls the collector host: it starts the host, refreshes its running flag on demand or on a
 * schedule, and exposes that flag.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector
{
    public interface IHostController
    {
        [NotNull] IReadonlyProperty<bool> IsHostRunning { get; }

        void RunEtwHost();

        void UpdateIsRunning();

        void ScheduleStatusUpdates();
    }
}
