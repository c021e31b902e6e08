// Stands in for the out-of-process UI framework's frontend model of one UI process: the frontend asks to start it (connected to its servers) or stop it.
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model;

public class ProcessControlFlowModel : RdExtBase
{
  private readonly RdSignal<ExternalProcessFrontendPorts> myStart = new(ExternalProcessFrontendPorts.Read, ExternalProcessFrontendPorts.Write);
  private readonly RdSignal<Unit> myStop = new(Serializers.ReadVoid, Serializers.WriteVoid);

  public ProcessControlFlowModel()
  {
    BindableChildren.Add(new("start", myStart));
    BindableChildren.Add(new("stop", myStop));
  }

  public ISignal<ExternalProcessFrontendPorts> Start => myStart;

  public ISignal<Unit> Stop => myStop;
}
