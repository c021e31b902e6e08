// Stands in for the protocol framework's handler of a call that answers at once.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Tasks
{
  public static class RdCallSetSyncEx
  {
    public static void SetSync<TReq, TRes>(this RdCall<TReq, TRes> call, Func<Lifetime, TReq, TRes> handler) =>
      call.Set((lifetime, request) => RdTask.Successful(handler(lifetime, request)));
  }
}
