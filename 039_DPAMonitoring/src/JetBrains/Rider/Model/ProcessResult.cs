using DPA.Core.ControllerScope;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The backend's answer to a process start or attach: how the session start ended, the session, the collector's
  /// parameters, the streaming file handle and its owner, the detach event, and the listener the frontend reports
  /// the process's life to, bound for as long as the call lives.
  /// </summary>
  public sealed class ProcessResult : RdReflectionBindableBase
  {
    private ProcessResult()
    {
    }

    public ProcessResult(SessionResult result, MediatorSessionId mediatorSessionId, CollectorSessionArgs collectorSessionArgs,
      int streamingFileHandle, int streamingFileHandleOwnerPid, string? detachEventName, bool ignoreProfiling) : base(true)
    {
      Result = result;
      MediatorSessionId = mediatorSessionId;
      CollectorSessionArgs = collectorSessionArgs;
      StreamingFileHandle = streamingFileHandle;
      StreamingFileHandleOwnerPid = streamingFileHandleOwnerPid;
      DetachEventName = detachEventName;
      IgnoreProfiling = ignoreProfiling;
    }

    public SessionResult Result { get; }
    public MediatorSessionId MediatorSessionId { get; }
    public CollectorSessionArgs CollectorSessionArgs { get; }
    public int StreamingFileHandle { get; }
    public int StreamingFileHandleOwnerPid { get; }
    public string? DetachEventName { get; }
    public bool IgnoreProfiling { get; }
    public ProcessListenerModel ProcessListener { get; }
  }
}
