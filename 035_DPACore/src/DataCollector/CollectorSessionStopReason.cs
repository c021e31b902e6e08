/*
 * Reasons a collector session stopped. Apart from Unknown, the codes run consecutively from 16001
 * to 16012.
 */
namespace DPA.Core.DataCollector
{
    public enum CollectorSessionStopReason
    {
        /// <summary>
        /// Zero is the enum's default value, so a reason that was never set reads as Unknown.
        /// </summary>
        Unknown = 0,

        EtwHostTerminationCommandReceived = 16001,
        EtwHostDisconnected = 16002,
        EtwCollectorClientStopped = 16003,
        EtwCollectorStopped = 16004, // fatal error
        MonitoringProcessExited = 16005,
        DpaDisabledForProcess = 16006,
        ProcessUnderProfiling = 16007,
        CantGetEnvironmentVariables = 16008, // WinOS 16008. mac/linux don't provide exact reason yet
        EmulatedProcessX64_ARM64 = 16009,
        NoProcessForRequestedPid = 16010,
        Profiler = 16011,
        CallTreeSizeLimitExceeded = 16012
    }
}
