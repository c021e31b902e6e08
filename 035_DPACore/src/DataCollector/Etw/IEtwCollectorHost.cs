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
    }
}
