// Stands in for the protocol framework's Identities: fresh ids, odd on the client and even on the server, so the two ends never clash.
using System.Threading;

namespace JetBrains.Rd.Impl
{
  public class Identities : IIdentities
  {
    private long myNext;

    public Identities(IdKind kind)
    {
      Kind = kind;
    }

    public IdKind Kind { get; }

    public RdId Next(RdId parent)
    {
      var next = Interlocked.Increment(ref myNext);
      return new RdId((next << 1 | (Kind == IdKind.Client ? 1L : 0L)) | 1L << 62);
    }
  }
}
