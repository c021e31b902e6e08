// Stands in for the DevTools protocol client scoped to one attached target: commands and events carry its session id.
using System;
using System.Threading;
using System.Threading.Tasks;
using ChromeProtocol.Core;

namespace ChromeProtocol.Runtime.Messaging.Clients
{
  public sealed class SessionProtocolClient : IScopedProtocolClient
  {
    private readonly WebSocketProtocolClient myConnection;
    private readonly CancellationTokenSource myDisposed = new();

    public SessionProtocolClient(WebSocketProtocolClient connection, string sessionId)
    {
      myConnection = connection;
      SessionId = sessionId;
    }

    public string SessionId { get; }

    public event EventHandler OnDisconnected
    {
      add => myConnection.OnDisconnected += value;
      remove => myConnection.OnDisconnected -= value;
    }

    public Task<TResult> SendCommandAsync<TResult>(ICommand<TResult> command, string? sessionId = null, CancellationToken cancellationToken = default) =>
      myConnection.SendCommandAsync(command, sessionId ?? SessionId, cancellationToken);

    public void SubscribeAsync<TEvent>(CancellationToken cancellationToken, Func<TEvent, Task> handler) =>
      myConnection.Subscribe(SessionId, CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, myDisposed.Token).Token, handler);

    public void SubscribeAsync<TEvent>(Func<TEvent, Task> handler) => myConnection.Subscribe(SessionId, myDisposed.Token, handler);

    public void Dispose() => myDisposed.Cancel();
  }
}
