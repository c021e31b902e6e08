// Stands in for the protocol framework's wire base: routes each incoming message to the handler of its RdId and keeps early ones until that handler comes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  /// <summary>A message is a frame: int32 length of the rest, int64 RdId, then the payload.</summary>
  public abstract class WireBase : IWire
  {
    private readonly object myLock = new object();
    private readonly Dictionary<RdId, (IScheduler Scheduler, Action<UnsafeReader> Handler)> myHandlers = new Dictionary<RdId, (IScheduler, Action<UnsafeReader>)>();
    private readonly Dictionary<RdId, List<byte[]>> myUnhandled = new Dictionary<RdId, List<byte[]>>();

    public IViewableProperty<bool> Connected { get; } = new ViewableProperty<bool>(false);

    public void Send(RdId id, Action<UnsafeWriter> write)
    {
      var writer = new UnsafeWriter();
      writer.Write(0);
      id.Write(writer);
      write(writer);
      var frame = writer.ToArray();
      BinaryPrimitives.WriteInt32LittleEndian(frame, frame.Length - 4);
      SendFrame(frame);
    }

    protected abstract void SendFrame(byte[] frame);

    public void Advise(Lifetime lifetime, RdId id, IScheduler scheduler, Action<UnsafeReader> handler)
    {
      List<byte[]> early;
      lock (myLock)
      {
        myHandlers[id] = (scheduler, handler);
        myUnhandled.Remove(id, out early);
      }
      lifetime.OnTermination(() =>
      {
        lock (myLock) myHandlers.Remove(id);
      });
      if (early != null)
        foreach (var payload in early)
          scheduler.Queue(() => handler(new UnsafeReader(payload)));
    }

    /// <summary>Takes a frame without its length prefix: RdId, then payload.</summary>
    protected void Receive(byte[] message)
    {
      var id = new RdId(BinaryPrimitives.ReadInt64LittleEndian(message));
      var payload = message.AsSpan(8).ToArray();
      (IScheduler Scheduler, Action<UnsafeReader> Handler) target;
      lock (myLock)
      {
        if (!myHandlers.TryGetValue(id, out target))
        {
          if (!myUnhandled.TryGetValue(id, out var list)) myUnhandled[id] = list = new List<byte[]>();
          list.Add(payload);
          return;
        }
      }
      target.Scheduler.Queue(() =>
      {
        try
        {
          target.Handler(new UnsafeReader(payload));
        }
        catch (Exception e)
        {
          Log.GetLog<WireBase>().Error(e, $"Handler of {id} failed");
        }
      });
    }
  }
}
