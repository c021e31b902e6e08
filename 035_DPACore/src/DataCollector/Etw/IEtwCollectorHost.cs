using JetBrains.DataFlow;

namespace DPA.Core.DataCollector.Etw
{
    public interface IEtwCollectorHost
    {
        IProperty<bool> IsAvailable { get; }

        /// <summary>
        /// Timeout is in milliseconds; the default of 60000 is one minute.
        /// </summary>
        string RunCollector(int timeout = 60000);

        /// <summary>
        /// With a null pid, logs are collected without aiming at one collector process.
        /// </summary>
        void TryCollectLogs(int? collectorPid = null);

        /// <summary>
        /// True while a collector started through this host runs.
        /// </summary>
        JetBrains.Collections.Viewable.IReadonlyProperty<bool> HostIsRunning { get; }

        /// <summary>
        /// The process id of the running collector.
        /// </summary>
        int TryConnectToRunningInstance(JetBrains.Lifetimes.Lifetime lifetime);

        /// <summary>
        /// Starts the collector and gives its process id.
        /// </summary>
        System.Threading.Tasks.Task<int> TryRunCollectorAndConnectAsync(JetBrains.Lifetimes.Lifetime lifetime);
    }
}
