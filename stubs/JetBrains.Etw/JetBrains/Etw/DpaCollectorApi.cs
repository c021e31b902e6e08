// Stands in for the client of the native EventPipe collector service (a device of the host on its Unix socket): it hands out session ids and collects nothing.
using System.Collections.Generic;
using System.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.Etw
{
  public class DpaCollectorApi
  {
    private int myLastSessionId;

    public DpaCollectorApi(Lifetime lifetime, string socketPath, string logDirectory)
    {
    }

    /// <summary>
    /// In this stub every start call takes its session id from one shared counter alone, so ids run
    /// 1, 2, 3 in call order, and nothing reaches a collector.
    /// </summary>
    public uint StartCollectingProcesses(uint streamingFileHandle) => (uint)Interlocked.Increment(ref myLastSessionId);

    public uint StartCollectingClr(uint pid, uint streamingFileHandle, ulong flags, int? countersRefreshInterval, IEnumerable<string> counterProviders,
      string metrics, int? metricsRefreshInterval, int? metricsMaxTimeSeries, int? metricsMaxHistograms, uint? debuggerWorkerPid) =>
      (uint)Interlocked.Increment(ref myLastSessionId);

    public uint StartCollectingClr2(uint pid, uint handleOwnerPid, uint handle, ulong flags, int? countersRefreshInterval, IEnumerable<string> counterProviders,
      string metrics, int? metricsRefreshInterval, int? metricsMaxTimeSeries, int? metricsMaxHistograms, uint? debuggerWorkerPid) =>
      (uint)Interlocked.Increment(ref myLastSessionId);

    public void StopSession(uint sessionId, uint reason)
    {
    }

    public void WaitForSessionFinish(uint sessionId)
    {
    }

    public void AbortCollecting(uint pid, uint handleOwnerPid, uint handle, ulong flags, uint errorCode)
    {
    }

    public void StopDpaCollector()
    {
    }
  }
}
