// Stands in for the protocol framework's Protocol: the root of one end's object tree, joining a wire, a scheduler, ids and serializers.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Impl
{
  public class Protocol : IProtocol
  {
    public Protocol(string name, ISerializers serializers, IIdentities identities, IScheduler scheduler, IWire wire, Lifetime lifetime)
    {
      Name = name;
      Serializers = serializers;
      Identities = identities;
      Scheduler = scheduler;
      Wire = wire;
      Lifetime = lifetime;
    }

    public string Name { get; }

    public ISerializers Serializers { get; }

    public IIdentities Identities { get; }

    public IScheduler Scheduler { get; }

    public IWire Wire { get; }

    public Lifetime Lifetime { get; }

    /// <summary>The server end wins when both ends change a property at once.</summary>
    public bool IsMaster => (Identities as Identities)?.Kind == IdKind.Server;

    public IProtocol Proto => this;

    public SerializationCtx SerializationContext => new SerializationCtx(Serializers);

    public string Location => Name;

    public override string ToString() => $"Protocol `{Name}`";
  }
}
