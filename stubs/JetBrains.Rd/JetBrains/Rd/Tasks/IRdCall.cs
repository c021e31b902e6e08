// Stands in for the protocol framework's IRdCall: the calling side of a remote call.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Tasks
{
  public interface IRdCall<in TReq, TRes>
  {
    IRdTask<TRes> Start(Lifetime lifetime, TReq request, IScheduler responseScheduler = null);

    TRes Sync(TReq request, RpcTimeouts timeouts = null);
  }
}
