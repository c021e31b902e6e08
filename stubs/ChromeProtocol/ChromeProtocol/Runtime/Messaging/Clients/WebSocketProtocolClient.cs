// Stands in for the DevTools protocol client over a websocket: JSON commands with ids, answers matched by id, events by method and session.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ChromeProtocol.Core;
using Newtonsoft.Json.Linq;

namespace ChromeProtocol.Runtime.Messaging.Clients
{
  public sealed class WebSocketProtocolClient : IProtocolClient
  {
    private readonly ClientWebSocket mySocket = new();
    private readonly ConcurrentDictionary<int, TaskCompletionSource<JObject>> myPending = new();
    private readonly ConcurrentDictionary<object, (string method, string? sessionId, Func<JObject, Task> handler)> mySubscriptions = new();
    private readonly SemaphoreSlim mySendLock = new(1, 1);
    private int myLastId;

    public event EventHandler? OnDisconnected;

    public static async Task<WebSocketProtocolClient> ConnectAsync(Uri endpoint, CancellationToken cancellationToken = default)
    {
      var client = new WebSocketProtocolClient();
      client.mySocket.Options.KeepAliveInterval = TimeSpan.Zero;
      await client.mySocket.ConnectAsync(endpoint, cancellationToken).ConfigureAwait(false);
      _ = Task.Run(client.ReceiveLoop);
      return client;
    }

    public async Task<TResult> SendCommandAsync<TResult>(ICommand<TResult> command, string? sessionId = null, CancellationToken cancellationToken = default)
    {
      var id = Interlocked.Increment(ref myLastId);
      var answer = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
      myPending[id] = answer;
      var message = new JObject { ["id"] = id, ["method"] = command.Method, ["params"] = command.Parameters };
      if (sessionId != null) message["sessionId"] = sessionId;
      var bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None));
      await mySendLock.WaitAsync(cancellationToken).ConfigureAwait(false);
      try
      {
        await mySocket.SendAsync(bytes, WebSocketMessageType.Text, true, cancellationToken).ConfigureAwait(false);
      }
      finally
      {
        mySendLock.Release();
      }
      using (cancellationToken.Register(() => answer.TrySetCanceled()))
      {
        var reply = await answer.Task.ConfigureAwait(false);
        if (reply["error"] is JObject error)
          throw new ProtocolErrorException(error.Value<int>("code"), error.Value<string>("message") ?? "");
        return (reply["result"] ?? new JObject()).ToObject<TResult>(ProtocolJson.Serializer)!;
      }
    }

    public void SubscribeAsync<TEvent>(CancellationToken cancellationToken, Func<TEvent, Task> handler) =>
      Subscribe(null, cancellationToken, handler);

    public void SubscribeAsync<TEvent>(Func<TEvent, Task> handler) => Subscribe(null, CancellationToken.None, handler);

    /// <summary>Subscribes to the event as sent for one session (null: the browser's own events).</summary>
    public void Subscribe<TEvent>(string? sessionId, CancellationToken cancellationToken, Func<TEvent, Task> handler)
    {
      var key = new object();
      mySubscriptions[key] = (ProtocolJson.EventName(typeof(TEvent)), sessionId, e => handler(e.ToObject<TEvent>(ProtocolJson.Serializer)!));
      cancellationToken.Register(() => mySubscriptions.TryRemove(key, out _));
    }

    private async Task ReceiveLoop()
    {
      var buffer = new byte[64 * 1024];
      try
      {
        while (mySocket.State == WebSocketState.Open)
        {
          using var message = new MemoryStream();
          WebSocketReceiveResult result;
          do
          {
            result = await mySocket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
            if (result.MessageType == WebSocketMessageType.Close) return;
            message.Write(buffer, 0, result.Count);
          } while (!result.EndOfMessage);
          Dispatch(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())));
        }
      }
      catch (Exception) when (mySocket.State != WebSocketState.Open)
      {
      }
      finally
      {
        foreach (var pending in myPending.Values) pending.TrySetException(new IOException("The browser connection is closed"));
        OnDisconnected?.Invoke(this, EventArgs.Empty);
      }
    }

    private void Dispatch(JObject message)
    {
      if (message["id"] is { } id)
      {
        if (myPending.TryRemove(id.Value<int>(), out var answer)) answer.TrySetResult(message);
        return;
      }
      var method = message.Value<string>("method");
      var sessionId = message.Value<string>("sessionId");
      var parameters = message["params"] as JObject ?? new JObject();
      foreach (var (eventMethod, eventSessionId, handler) in mySubscriptions.Values)
        if (eventMethod == method && eventSessionId == sessionId)
          _ = Task.Run(() => handler(parameters));
    }

    public void Dispose()
    {
      if (mySocket.State == WebSocketState.Open)
        mySocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait(1000);
      mySocket.Dispose();
    }
  }
}
