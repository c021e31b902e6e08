// Stands in for the threading library's Actor: handles the messages sent to it one at a time, in order, until its lifetime ends.
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Threading
{
  public class Actor<T>
  {
    private readonly Channel<T> myChannel;
    private readonly Func<T, Task> myHandler;

    public Actor(string name, Lifetime lifetime, Action<T> handler, TaskScheduler scheduler = null, int maxQueueSize = int.MaxValue)
      : this(name, lifetime, value =>
      {
        handler(value);
        return Task.CompletedTask;
      }, scheduler, maxQueueSize)
    {
    }

    public Actor(string name, Lifetime lifetime, Func<T, Task> handler, TaskScheduler scheduler = null, int maxQueueSize = int.MaxValue)
    {
      Name = name;
      myHandler = handler;
      myChannel = maxQueueSize == int.MaxValue ? Channel.CreateUnbounded<T>() : Channel.CreateBounded<T>(maxQueueSize);
      lifetime.OnTermination(() => myChannel.Writer.TryComplete());
      Task.Factory.StartNew(Process, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler ?? TaskScheduler.Default).Unwrap().NoAwait();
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
