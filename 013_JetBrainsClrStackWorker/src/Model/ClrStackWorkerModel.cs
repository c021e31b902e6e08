using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model.ClrStackWorker;

/// <summary>
/// The protocol model shared by the IDE and the stack worker: the IDE calls CollectStackTraces and fires
/// Close; the worker serves both.
/// </summary>
public class ClrStackWorkerModel : RdExtBase
{
  public ClrStackWorkerModel(Lifetime lifetime, IProtocol protocol)
  {
    CollectStackTraces = new RdCall<CollectStackTracesArgs, CollectStackTracesResult>(
      CollectStackTracesArgs.Read, CollectStackTracesArgs.Write, CollectStackTracesResult.Read, CollectStackTracesResult.Write);
    Close = new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid);
    BindableChildren.Add(new("collectStackTraces", CollectStackTraces));
    BindableChildren.Add(new("close", Close));
    Identify(protocol.Identities, RdId.Root.Mix(nameof(ClrStackWorkerModel)));
    Bind(lifetime, protocol, nameof(ClrStackWorkerModel));
  }

  public RdCall<CollectStackTracesArgs, CollectStackTracesResult> CollectStackTraces { get; }

  public RdSignal<Unit> Close { get; }
}
