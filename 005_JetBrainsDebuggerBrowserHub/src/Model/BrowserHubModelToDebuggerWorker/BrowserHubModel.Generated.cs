/*
 * Defines the synchronized model object for one Mono runtime kept over an Rd protocol connection.
 * It holds a runtime id and generation fixed at creation, a state property, two signals and one
 * request/response call carrying raw byte arrays. The public constructor creates fresh reactive
 * members with their serializers, while Read rebuilds them from the wire. Both paths end in the
 * private constructor, which registers the members as bindable children under fixed names. Write
 * emits fields in exactly the order Read consumes them, so the two must change together.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Serialization;

using System.Collections.Generic;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker
{
  /// <summary>
  /// Identity comes from the plain runtimeId and generation ints, which have private setters.
  /// Everything that changes over time goes through the reactive members.
  /// </summary>
  public sealed class RdMonoRuntime : RdBindableBase
  {
    /// <summary>
    /// Reactive state value, exposed to outside code only through the State view of the same
    /// object.
    /// </summary>
    [NotNull] private readonly RdProperty<RdMonoRuntimeState> _State;
    
    public int RuntimeId { get; private set; }
    public int Generation { get; private set; }
    
    [NotNull]
    public IViewableProperty<RdMonoRuntimeState> State => _State;
      
    /// <summary>
    /// Only firing is exposed publicly through OnDestroy. No public member hands out the signal for
    /// subscription.
    /// </summary>
    [NotNull] private readonly RdSignal<int> _OnDestroy;
    
    [NotNull] private readonly RdSignal<byte[]> _OnRuntimeEvent;
    
    /// <summary>
    /// Byte-array request/response call, exposed as the endpoint interface through which a handler
    /// for incoming requests is set.
    /// </summary>
    [NotNull] private readonly RdCall<byte[], byte[]> _SendRuntimeCommand;
      
    /// <summary>
    /// Fires the destroy signal with the given int payload to whatever subscribes to it once the
    /// model is bound.
    /// </summary>
    [NotNull]
    public void OnDestroy(int value) => _OnDestroy.Fire(value);
    
    [NotNull]
    public void OnRuntimeEvent(byte[] value) => _OnRuntimeEvent.Fire(value);
    
    [NotNull]
    public IRdEndpoint<byte[], byte[]> SendRuntimeCommand => _SendRuntimeCommand;
    
    //constructor
    private RdMonoRuntime(
      int runtimeId,
      int generation,
      [NotNull] RdProperty<RdMonoRuntimeState> state,
      [NotNull] RdSignal<int> onDestroy,
      [NotNull] RdSignal<byte[]> onRuntimeEvent,
      [NotNull] RdCall<byte[], byte[]> sendRuntimeCommand
    )
    {
      // All null checks run before any field is assigned, so a bad argument from Read or a caller
      // fails before a partly built object exists.
      if (state == null) throw new ArgumentNullException(nameof(state));
      if (onDestroy == null) throw new ArgumentNullException(nameof(onDestroy));
      if (onRuntimeEvent == null) throw new ArgumentNullException(nameof(onRuntimeEvent));
      if (sendRuntimeCommand == null) throw new ArgumentNullException(nameof(sendRuntimeCommand));
      
      RuntimeId = runtimeId;
      Generation = generation;
      _State = state;
      _OnDestroy = onDestroy;
      _OnRuntimeEvent = onRuntimeEvent;
      _SendRuntimeCommand = sendRuntimeCommand;
      _State.OptimizeNested = true;
      // Children are registered under the names "state", "onDestroy", "onRuntimeEvent" and
      // "sendRuntimeCommand". Binding uses these names, so renaming one here breaks matching with
      // the other side.
      BindableChildren.Add(new KeyValuePair<string, object>("state", _State));
      BindableChildren.Add(new KeyValuePair<string, object>("onDestroy", _OnDestroy));
      BindableChildren.Add(new KeyValuePair<string, object>("onRuntimeEvent", _OnRuntimeEvent));
      BindableChildren.Add(new KeyValuePair<string, object>("sendRuntimeCommand", _SendRuntimeCommand));
    }

    /// <summary>
    /// Builds every reactive member new, with int, byte-array and enum serializers. The runtime id
    /// and generation are plain values, so they cannot change after construction.
    /// </summary>
    public RdMonoRuntime(
      int runtimeId,
      int generation
    ) : this(
      runtimeId,
      generation,
      new RdProperty<RdMonoRuntimeState>(ReadRdMonoRuntimeState, WriteRdMonoRuntimeState),
      new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
      new RdSignal<byte[]>(Serializers.ReadByteArray, Serializers.WriteByteArray),
      new RdCall<byte[], byte[]>(Serializers.ReadByteArray, Serializers.WriteByteArray, Serializers.ReadByteArray, Serializers.WriteByteArray)
    )
    {}
    
    /// <summary>
    /// Prints each member on its own indented line; ToString reuses this with a single-line
    /// printer.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("RdMonoRuntime (");
      using (printer.IndentCookie()) 
      {
        printer.Print("runtimeId = "); RuntimeId.PrintEx(printer); printer.Println();
        printer.Print("generation = "); Generation.PrintEx(printer); printer.Println();
        printer.Print("state = "); _State.PrintEx(printer); printer.Println();
        printer.Print("onDestroy = "); _OnDestroy.PrintEx(printer); printer.Println();
        printer.Print("onRuntimeEvent = "); _OnRuntimeEvent.PrintEx(printer); printer.Println();
        printer.Print("sendRuntimeCommand = "); _SendRuntimeCommand.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }

    /// <summary>
    /// Reads the object's RdId, then runtimeId, generation and the four reactive members, each with
    /// its own serializers. WithId attaches the id that was read, so the rebuilt object carries the
    /// sender's id.
    /// </summary>
    public static CtxReadDelegate<RdMonoRuntime> Read = (ctx, reader) => 
    {
      var id = RdId.Read(reader);
      var runtimeId = reader.ReadInt();
      var generation = reader.ReadInt();
      var state = RdProperty<RdMonoRuntimeState>.Read(ctx, reader, ReadRdMonoRuntimeState, WriteRdMonoRuntimeState);
      var onDestroy = RdSignal<int>.Read(ctx, reader, Serializers.ReadInt, Serializers.WriteInt);
      var onRuntimeEvent = RdSignal<byte[]>.Read(ctx, reader, Serializers.ReadByteArray, Serializers.WriteByteArray);
      var sendRuntimeCommand = RdCall<byte[], byte[]>.Read(ctx, reader, Serializers.ReadByteArray, Serializers.WriteByteArray, Serializers.ReadByteArray, Serializers.WriteByteArray);
      var res = new RdMonoRuntime(
        runtimeId,
        generation,
        state,
        onDestroy,
        onRuntimeEvent,
        sendRuntimeCommand
      );
      return res.WithId(id);
    };
    /// <summary>
    /// The state enum travels through the generic enum serializer, used by both constructors'
    /// property.
    /// </summary>
    public static CtxReadDelegate<RdMonoRuntimeState> ReadRdMonoRuntimeState = Serializers.ReadEnum<RdMonoRuntimeState>;
    
    /// <summary>
    /// Mirror of Read: the field order here must stay identical to the Read lambda.
    /// </summary>
    public static CtxWriteDelegate<RdMonoRuntime> Write = (ctx, writer, value) => 
    {
      // The id goes first because Read takes it before any field and restores it with WithId.
      value.RdId.Write(writer);
      writer.Write(value.RuntimeId); 
      writer.Write(value.Generation); 
      RdProperty<RdMonoRuntimeState>.Write(ctx, writer, value._State);
      RdSignal<int>.Write(ctx, writer, value._OnDestroy);
      RdSignal<byte[]>.Write(ctx, writer, value._OnRuntimeEvent);
      RdCall<byte[], byte[]>.Write(ctx, writer, value._SendRuntimeCommand);
    };
    public static CtxWriteDelegate<RdMonoRuntimeState> WriteRdMonoRuntimeState = Serializers.WriteEnum<RdMonoRuntimeState>;
  }
}
