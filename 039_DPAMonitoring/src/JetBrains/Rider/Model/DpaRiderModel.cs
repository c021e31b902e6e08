using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The DPA backend process's model with the IDE frontend: readiness of the DPA and monitoring scopes and the
  /// monitoring model the frontend hands in, and the frontend's calls before it starts or attaches to a process.
  /// </summary>
  [RdExt]
  public class DpaRiderModel : RdExtReflectionBindableBase
  {
    public DpaRiderModel()
    {
      new ReflectionSerializersFacade().Activator.ReflectionInit(this);
    }

    public RdProperty<bool> DpaReady { get; }
    public RdProperty<bool> MonitoringReady { get; }
    public RdProperty<MonitoringProtocolModel> Monitoring { get; }
    public RdCall<ProcessStartingArgs, ProcessResult> ProcessStarting { get; }
    public RdCall<ProcessAttachArgs, ProcessResult> ProcessAttach { get; }
  }
}
