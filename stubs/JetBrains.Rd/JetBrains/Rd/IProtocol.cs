// Stands in for the protocol framework's IProtocol: one end of a connection, with its wire, scheduler, ids and serializers.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Rd
{
  public interface IProtocol : IRdDynamic
  {
    string Name { get; }

    ISerializers Serializers { get; }

    IIdentities Identities { get; }

    IScheduler Scheduler { get; }

    IWire Wire { get; }

    Lifetime Lifetime { get; }
  }
}
