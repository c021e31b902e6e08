using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Monitoring sessions by mediator session id; the frontend activates and discards them.
  /// </summary>
  [RdModel]
  public class MonitoringProtocolModel : RdReflectionBindableBase
  {
    public MonitoringProtocolModel() : base(true)
    {
    }

    public RdMap<long, ProtocolSession> Sessions { get; }
    public RdSignal<long> ActivateSession { get; }
    public RdSignal<long> DiscardSession { get; }
    public RdProperty<bool> ToolwindowAutoOpen { get; }
  }
}
