/*
 * A protocol value for one memory profiling session, holding a finished flag and a command signal
 * as bindable children. The public constructor makes fresh members for a new session. Read
 * rebuilds a session from the wire together with its id, and Write sends the id and then both
 * members in the order Read expects them.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model
{
  /// <summary>A memory profiling session as the IDE frontend shows it: whether it is over, and the commands it sends.</summary>
  public sealed class DotMemoryHostProfilingSession : RdBindableBase
  {
    private readonly RdProperty<bool> myIsFinished;
    private readonly RdSignal<DotMemoryHostSessionCommandType> mySessionCommand;

    /// <summary>
    /// Both the public constructor and Read go through here, so the children are registered under
    /// the same names either way.
    /// </summary>
    private DotMemoryHostProfilingSession(RdProperty<bool> isFinished, RdSignal<DotMemoryHostSessionCommandType> sessionCommand)
    {
      myIsFinished = isFinished;
      mySessionCommand = sessionCommand;
      BindableChildren.Add(new("isFinished", myIsFinished));
      BindableChildren.Add(new("sessionCommand", mySessionCommand));
    }

    public DotMemoryHostProfilingSession() : this(new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool),
      new RdSignal<DotMemoryHostSessionCommandType>(Serializers.ReadEnum<DotMemoryHostSessionCommandType>, Serializers.WriteEnum))
    {
    }

    public IViewableProperty<bool> IsFinished => myIsFinished;

    public ISignal<DotMemoryHostSessionCommandType> SessionCommand => mySessionCommand;

    public static readonly CtxReadDelegate<DotMemoryHostProfilingSession> Read = (ctx, reader) =>
    {
      var id = RdId.Read(reader);
      var isFinished = RdProperty<bool>.Read(ctx, reader, Serializers.ReadBool, Serializers.WriteBool);
      var sessionCommand = RdSignal<DotMemoryHostSessionCommandType>.Read(ctx, reader, Serializers.ReadEnum<DotMemoryHostSessionCommandType>, Serializers.WriteEnum);
      // WithId gives the rebuilt session the id the sender wrote, so both sides refer to the same
      // object.
      return new DotMemoryHostProfilingSession(isFinished, sessionCommand).WithId(id);
    };

    public static readonly CtxWriteDelegate<DotMemoryHostProfilingSession> Write = (ctx, writer, value) =>
    {
      value.RdId.Write(writer);
      RdProperty<bool>.Write(ctx, writer, value.myIsFinished);
      RdSignal<DotMemoryHostSessionCommandType>.Write(ctx, writer, value.mySessionCommand);
    };
  }
}
