// Stands in for the threading library's Actor: handles the messages sent to it one at a time, in order, until its lifetime ends.
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Threading
{
  public class Actor<T> : ISendChannel<T>
  {
    private readonly Channel<T> myChannel;
    private readonly Func<T, Task> myHandler;

    public Actor(string name, Lifetime lifetime, Action<T> handler, TaskScheduler masterLock = null, int queueLimit = int.MaxValue)
      : this(name, lifetime, value =>
      {
        handler(value);
        return Task.CompletedTask;
      }, masterLock, queueLimit)
    {
    }

    public Actor(string name, Lifetime lifetime, Func<T, Task> handler, TaskScheduler masterLock = null, int queueLimit = int.MaxValue)
    {
      Name = name;
      myHandler = handler;
      myChannel = queueLimit == int.MaxValue ? Channel.CreateUnbounded<T>() : Channel.CreateBounded<T>(queueLimit);
      lifetime.OnTermination(() => myChannel.Writer.TryComplete());
      Task.Factory.StartNew(Process, System.Threading.CancellationToken.None, TaskCreationOptions.None, masterLock ?? TaskScheduler.Default).Unwrap().NoAwait();
    }

    public string Name { get; }

    private async Task Process()
    {
#if NETFRAMEWORK
      while (await myChannel.Reader.WaitToReadAsync())
      while (myChannel.Reader.TryRead(out var message))
#else
      await foreach (var message in myChannel.Reader.ReadAllAsync())
#endif
      {
        try
        {
          await myHandler(message);
        }
        catch (Exception e)
        {
          Log.GetLog<Actor<T>>().Error(e, $"Actor `{Name}` failed to handle {message}");
        }
      }
    }

    public Task SendAsync(T message) => myChannel.Writer.WriteAsync(message).AsTask();

    public void SendBlocking(T message) => SendAsync(message).GetAwaiter().GetResult();
  }
}
