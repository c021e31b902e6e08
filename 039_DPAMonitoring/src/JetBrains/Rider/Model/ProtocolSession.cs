using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// One monitored process as the frontend sees it: its pid once known and the file its data is streamed to.
  /// </summary>
  [RdModel]
  public class ProtocolSession : RdReflectionBindableBase
  {
    public readonly long MediatorSessionId;
    public readonly bool UnderDebug;

    private ProtocolSession()
    {
    }

    public ProtocolSession(long mediatorSessionId, bool underDebug) : base(true)
    {
      MediatorSessionId = mediatorSessionId;
      UnderDebug = underDebug;
    }

    public RdProperty<int?> Pid { get; }
    public RdProperty<string> SnapshotPath { get; }
  }
}
