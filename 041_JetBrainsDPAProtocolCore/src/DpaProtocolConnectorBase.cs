/*
 * Builds an Rd Protocol over a wire that each subclass supplies, named with the constructor's
 * string. CreateProtocol first asks CreateWireServer for the wire, then hands it to the protocol
 * together with the caller's scheduler, serializers and lifetime.
 */
using DPA.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Util;
using JetBrains.Annotations;
using JetBrains.Core;

namespace JetBrains.DPA.Protocol.Core
{
  public abstract class DpaProtocolConnectorBase : IDpaConnector
  {
    private readonly string myProtocolName;

    protected DpaProtocolConnectorBase(string protocolName)
    {
      myProtocolName = protocolName;
    }

    public IProtocol CreateProtocol(Lifetime lifetime, IScheduler scheduler, ISerializers serializers)
    {
      var wireServer = CreateWireServer(lifetime, scheduler);
      // IdKind.Client marks ids created on this side as client ids.
      return new global::JetBrains.Rd.Impl.Protocol(myProtocolName, serializers, new Identities(IdKind.Client), scheduler, wireServer, lifetime);
    }

    protected abstract IWire CreateWireServer(Lifetime lifetime, IScheduler scheduler);
  }
}
