// Stand-in for the debugger worker's command-line options: plain settable values.
namespace JetBrains.Debugger.Worker
{
  public class DebuggerWorkerOptions : IDebuggerWorkerOptions
  {
    /// <summary>How the worker reaches the dynamic program analysis collector.</summary>
    public enum CollectorControllerMode
    {
      Server,
      Client,
      Standalone,
      JetBrainsSessionService,
    }

    public bool RemoteDebug { get; set; }

    public bool DpaMode { get; set; }

    public CollectorControllerMode DpaCollectorMode { get; set; }

    public int DpaBackendPid { get; set; }

    public int DpaHandle { get; set; }

    public int DpaFlags { get; set; }

    public string DpaCounters { get; set; }

    public string DpaMetrics { get; set; }

    public bool DpaIgnoreProfiling { get; set; }

    public int DpaMaxTimeSeries { get; set; }

    public int DpaRefreshInterval { get; set; }

    public int MaxHistograms { get; set; }

    public string DetachEventName { get; set; }
  }
}
