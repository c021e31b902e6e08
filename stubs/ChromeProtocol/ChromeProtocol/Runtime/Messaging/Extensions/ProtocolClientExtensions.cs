// Stands in for the DevTools protocol client's subscription helpers.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ChromeProtocol.Runtime.Messaging.Extensions
{
  public static class ProtocolClientExtensions
  {
    /// <summary>Calls the handler for the next event of the type only.</summary>
    public static void SubscribeOnceAsync<TEvent>(this IProtocolClient client, Func<TEvent, Task> handler)
    {
      var once = new CancellationTokenSource();
      client.SubscribeAsync<TEvent>(once.Token, async e =>
      {
        if (once.IsCancellationRequested) return;
        once.Cancel();
        await handler(e).ConfigureAwait(false);
      });
    }
  }
}
