// Stands in for the protocol framework's RdSignal: a signal whose fired values reach the handlers on both ends.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  public class RdSignal<T> : RdReactiveBase, ISignal<T>
  {
    private readonly Signal<T> mySignal = new Signal<T>();
    private readonly CtxReadDelegate<T> myReadValue;
    private readonly CtxWriteDelegate<T> myWriteValue;

    public RdSignal(CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue)
    {
      myReadValue = readValue;
      myWriteValue = writeValue;
    }

    /// <summary>Marks a signal that may be fired from any thread; this wire sends from any thread alike.</summary>
    public bool Async { get; set; }

    public void Advise(Lifetime lifetime, Action<T> handler) => mySignal.Advise(lifetime, handler);

    public void Fire(T value)
    {
      if (IsBound)
      {
        var ctx = SerializationContext;
        Proto.Wire.Send(RdId, writer => myWriteValue(ctx, writer, value));
      }
      mySignal.Fire(value);
    }

    protected override void OnWireReceived(UnsafeReader reader) => mySignal.Fire(myReadValue(SerializationContext, reader));

    public static RdSignal<T> Read(SerializationCtx ctx, UnsafeReader reader, CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue) =>
      new RdSignal<T>(readValue, writeValue).WithId(RdId.Read(reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, RdSignal<T> signal) => signal.RdId.Write(writer);
  }
}
