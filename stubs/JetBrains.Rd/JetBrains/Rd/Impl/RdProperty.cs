// Stands in for the protocol framework's RdProperty: a viewable value kept equal on both ends; on a clash the server end's change wins.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  /// <summary>Message: int master version, then the value. The server end counts its changes; the other end's changes only count when based on the latest of them.</summary>
  public class RdProperty<T> : RdReactiveBase, IViewableProperty<T>, IRdInlineValue
  {
    private readonly ViewableProperty<T> myProperty = new ViewableProperty<T>();
    private readonly CtxReadDelegate<T> myReadValue;
    private readonly CtxWriteDelegate<T> myWriteValue;
    private int myMasterVersion;
    private bool myReceiving;

    public RdProperty(CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue)
    {
      myReadValue = readValue;
      myWriteValue = writeValue;
    }

    public RdProperty(CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue, T defaultValue) : this(readValue, writeValue)
    {
      myProperty.Value = defaultValue;
    }

    public bool OptimizeNested { get; set; }

    public bool HasValue => myProperty.HasValue;

    public Maybe<T> Maybe => myProperty.Maybe;

    public ISource<T> Change => myProperty.Change;

    /// <summary>When false, setting null throws.</summary>
    public bool ValueCanBeNull { get; set; } = true;

    public T Value
    {
      get => myProperty.Value;
      set
      {
        if (value == null && !ValueCanBeNull) throw new ArgumentNullException(nameof(value), $"{Location} does not take null");
        myFromWire = false;
        myProperty.Value = value;
      }
    }

    public void Set(T value) => Value = value;

    private bool myFromWire;

    private bool IsMaster => (Proto as Protocol)?.IsMaster ?? false;

    public void Advise(Lifetime lifetime, Action<T> handler) => myProperty.Advise(lifetime, handler);

    /// <summary>Runs the handler for each value, with a lifetime that ends when the value changes.</summary>
    public void View(Lifetime lifetime, Action<Lifetime, T> handler) => ViewableEx.View(this, lifetime, handler);

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      var valueLifetimes = new SequentialLifetimes(lifetime);
      myProperty.Advise(lifetime, value =>
      {
        var bindable = value as IRdBindable;
        if (bindable != null && !myReceiving && !myFromWire && bindable.RdId.IsNil) bindable.Identify(Proto.Identities, Proto.Identities.Next(RdId));
        // A value that came from the other end is not sent back to it; the other end learns of a value before its members send theirs.
        if (!myReceiving && !myFromWire)
        {
          if (IsMaster) myMasterVersion++;
          var version = myMasterVersion;
          var ctx = SerializationContext;
          Proto.Wire.Send(RdId, writer =>
          {
            writer.Write(version);
            myWriteValue(ctx, writer, value);
          });
        }
        if (bindable != null) bindable.Bind(valueLifetimes.Next(), this, "$");
      });
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var version = reader.ReadInt();
      var value = myReadValue(SerializationContext, reader);
      if (IsMaster && version != myMasterVersion) return;
      myMasterVersion = version;
      myReceiving = true;
      myFromWire = true;
      try
      {
        myProperty.Value = value;
      }
      finally
      {
        myReceiving = false;
      }
    }

    // Goes with the model that holds it (unless it is a model itself), so the other end reads the model with its values.
    void IRdInlineValue.WriteValue(SerializationCtx ctx, UnsafeWriter writer)
    {
      var inline = HasValue && Value is not IRdBindable;
      writer.Write(inline);
      if (inline) myWriteValue(ctx, writer, Value);
    }

    void IRdInlineValue.ReadValue(SerializationCtx ctx, UnsafeReader reader)
    {
      if (!reader.ReadBool()) return;
      myFromWire = true;
      myProperty.Value = myReadValue(ctx, reader);
    }

    public static RdProperty<T> Read(SerializationCtx ctx, UnsafeReader reader, CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue)
    {
      var id = RdId.Read(reader);
      var property = new RdProperty<T>(readValue, writeValue).WithId(id);
      if (reader.ReadBool()) property.myProperty.Value = readValue(ctx, reader);
      return property;
    }

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, RdProperty<T> property)
    {
      property.RdId.Write(writer);
      writer.Write(property.HasValue);
      if (property.HasValue) property.myWriteValue(ctx, writer, property.Value);
    }

    public override void Print(PrettyPrinter printer)
    {
      if (HasValue) Value.PrintEx(printer);
      else printer.Print("<not initialized>");
    }
  }
}
