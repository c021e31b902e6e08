// Stands in for the protocol framework's IRdBindable: an object that gets an id and is bound under a parent for a lifetime.
using JetBrains.Lifetimes;
using JetBrains.Rd.Util;

namespace JetBrains.Rd
{
  public interface IRdBindable : IRdDynamic, IPrintable
  {
    RdId RdId { get; set; }

    void Identify(IIdentities identities, RdId id);

    void Bind(Lifetime lifetime, IRdDynamic parent, string name);
  }
}
