// Stands in for the protocol framework's RpcTimeouts: how long a synchronous call waits before warning and before failing.
using System;

namespace JetBrains.Rd.Tasks
{
  public class RpcTimeouts
  {
    public static readonly RpcTimeouts Default = new RpcTimeouts(TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(3));

    public RpcTimeouts(TimeSpan warnAwaitTime, TimeSpan errorAwaitTime)
    {
      WarnAwaitTime = warnAwaitTime;
      ErrorAwaitTime = errorAwaitTime;
    }

    public TimeSpan WarnAwaitTime { get; }

    public TimeSpan ErrorAwaitTime { get; }
  }
}
