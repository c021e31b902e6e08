// Stands in for the DevTools protocol client: sends commands and hands events to their subscribers.
using System;
using System.Threading;
using System.Threading.Tasks;
using ChromeProtocol.Core;

namespace ChromeProtocol.Runtime.Messaging
{
  public interface IProtocolClient : IDisposable
  {
    event EventHandler OnDisconnected;

    Task<TResult> SendCommandAsync<TResult>(ICommand<TResult> command, string? sessionId = null, CancellationToken cancellationToken = default);

    /// <summary>Calls the handler for each event of the type until the token is cancelled.</summary>
    void SubscribeAsync<TEvent>(CancellationToken cancellationToken, Func<TEvent, Task> handler);

    void SubscribeAsync<TEvent>(Func<TEvent, Task> handler);
  }
}
