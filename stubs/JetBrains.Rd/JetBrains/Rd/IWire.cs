// Stands in for the protocol framework's IWire: carries messages addressed by RdId between the two ends of a protocol.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public interface IWire
  {
    IViewableProperty<bool> Connected { get; }

    void Send(RdId id, Action<UnsafeWriter> write);

    /// <summary>Handler runs on <paramref name="scheduler"/> for each message to <paramref name="id"/>; messages that came before it are kept for it.</summary>
    void Advise(Lifetime lifetime, RdId id, IScheduler scheduler, Action<UnsafeReader> handler);
  }
}
