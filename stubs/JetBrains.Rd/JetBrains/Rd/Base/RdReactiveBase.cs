// Stands in for the protocol framework's RdReactiveBase: a bound protocol object that receives its own messages from the wire.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Serialization;

namespace JetBrains.Rd.Base
{
  public abstract class RdReactiveBase : RdBindableBase
  {
    protected virtual IScheduler WireScheduler => Proto.Scheduler;

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      Proto.Wire.Advise(lifetime, RdId, WireScheduler, OnWireReceived);
    }

    protected abstract void OnWireReceived(UnsafeReader reader);
  }
}
