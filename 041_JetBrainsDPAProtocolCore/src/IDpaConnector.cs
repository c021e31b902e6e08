/*
 * Declares one factory that builds an Rd protocol from a lifetime, a scheduler and serializers.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;

namespace JetBrains.DPA.Protocol.Core
{
  public interface IDpaConnector
  {
    IProtocol CreateProtocol(Lifetime lifetime, IScheduler scheduler, ISerializers serializers);
  }
}
