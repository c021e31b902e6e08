// Stands in for the protocol framework's IRdEndpoint: the answering side of a remote call.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Tasks
{
  public interface IRdEndpoint<TReq, TRes>
  {
    void Set(Func<Lifetime, TReq, RdTask<TRes>> handler);
  }
}
