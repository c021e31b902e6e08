// Stands in for the protocol framework's RdExtBase: a model extension that registers its serializers when it is bound.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Base
{
  public abstract class RdExtBase : RdBindableBase
  {
    protected virtual long SerializationHash => 0;

    protected virtual Action<ISerializers> Register => null;

    protected override void Init(Lifetime lifetime)
    {
      Register?.Invoke(Proto.Serializers);
      base.Init(lifetime);
    }
  }
}
