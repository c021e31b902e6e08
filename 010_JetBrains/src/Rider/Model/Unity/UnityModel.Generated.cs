/*
 * Declares the Rd models for Unity play controls and console logging. PlayControls groups the play
 * and pause flags with a step signal. ConsoleLogging fires LogEvent values and holds two long
 * properties. LogEvent is an immutable record compared by value. Each bindable class has a public
 * constructor that creates fresh members and a private one that Read also calls with members
 * decoded from the stream; the private constructor null-checks the members, stores them and
 * registers them as named bindable children. For every type, Read and Write must visit members in
 * the same order, with the RdId first on bindable types.
 */
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Platform.RdFramework.Tasks;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Platform.RdFramework.Text;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
// ReSharper disable UnusedParameter.Local
// ReSharper disable RedundantOverridenMember
namespace JetBrains.Rider.Model.Unity
{
  /// <summary>
  /// <p>Model for unity play controls: play, pause, step</p>
  /// </summary>
  public sealed class PlayControls : RdBindableBase
  {
    #region Constants, Statics and Descriptors
    
    /// <summary>
    /// Decodes the RdId and then play, pause and step, the order Write below emits them. The
    /// members are rebuilt with the same bool and void serializers the public constructor uses.
    /// </summary>
    public static CtxReadDelegate<PlayControls> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var _id = RdId.Read(reader);
      var play = RdProperty<bool>.Read(ctx, reader, Rd.Impl.Serializers.ReadBool, Rd.Impl.Serializers.WriteBool);
      var pause = RdProperty<bool>.Read(ctx, reader, Rd.Impl.Serializers.ReadBool, Rd.Impl.Serializers.WriteBool);
      // The signal carries Unit, so firing it sends no payload; only the event itself matters.
      var step = RdSignal<Unit>.Read(ctx, reader, Rd.Impl.Serializers.ReadVoid, Rd.Impl.Serializers.WriteVoid);
      return new PlayControls(play, pause, step).WithId(_id);
    };
    
    public static CtxWriteDelegate<PlayControls> Write = (SerializationCtx ctx, UnsafeWriter writer, PlayControls value) => 
    {
      value.RdId.Write(writer);
      RdProperty<bool>.Write(ctx, writer, value._Play);
      RdProperty<bool>.Write(ctx, writer, value._Pause);
      RdSignal<Unit>.Write(ctx, writer, value._Step);
    };
    #endregion
    
    #region Fields
    
    /// <summary>
    /// These fields are readonly and set only by the private constructor, so each member object
    /// stays the same for the life of the model.
    /// </summary>
    [NotNull]
    private readonly RdProperty<bool> _Play;
    
    [NotNull]
    private readonly RdProperty<bool> _Pause;
    
    [NotNull]
    private readonly RdSignal<Unit> _Step;
    
    /// <summary>
    /// Creates new members with the bool and void serializers. Read passes decoded members to the
    /// private constructor instead.
    /// </summary>
    public PlayControls() : this(new RdProperty<bool>(Rd.Impl.Serializers.ReadBool, Rd.Impl.Serializers.WriteBool), new RdProperty<bool>(Rd.Impl.Serializers.ReadBool, Rd.Impl.Serializers.WriteBool), new RdSignal<Unit>(Rd.Impl.Serializers.ReadVoid, Rd.Impl.Serializers.WriteVoid))
    {
    }
    
    private PlayControls([NotNull] RdProperty<bool> play, [NotNull] RdProperty<bool> pause, [NotNull] RdSignal<Unit> step) : base()
    {
      if (play == null) throw new ArgumentNullException("play");
      if (pause == null) throw new ArgumentNullException("pause");
      if (step == null) throw new ArgumentNullException("step");
      
      _Play = play;
      _Pause = pause;
      _Step = step;
      _Play.OptimizeNested = true;
      _Pause.OptimizeNested = true;
      // The key strings are the names the children are registered under in BindableChildren, and
      // they match the labels Print writes.
      BindableChildren.Add(new KeyValuePair<string, object>("play", _Play));
      BindableChildren.Add(new KeyValuePair<string, object>("pause", _Pause));
      BindableChildren.Add(new KeyValuePair<string, object>("step", _Step));
    }
    #endregion
    
    #region Properties
    
    /// <summary>
    /// Exposes only the viewable interface, so callers read, set and observe the value without
    /// reaching the RdProperty field.
    /// </summary>
    [NotNull]
    public IViewableProperty<bool> Play
    {
      get
      {
        return _Play;
      }
    }
    
    [NotNull]
    public IViewableProperty<bool> Pause
    {
      get
      {
        return _Pause;
      }
    }
    
    [NotNull]
    public ISignal<Unit> Step
    {
      get
      {
        return _Step;
      }
    }
    #endregion
    
    #region Primary methods
    
    /// <summary>
    /// Prints the three members on indented lines between the header and the closing parenthesis.
    /// ToString below flattens the same output onto one line.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("PlayControls (");
      using (printer.IndentCookie())
      {
        printer.Print("play = "); _Play.PrintEx(printer); printer.Println();
        printer.Print("pause = "); _Pause.PrintEx(printer); printer.Println();
        printer.Print("step = "); _Step.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    //custom toString
    public override string ToString()
    {
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
  }
  
  /// <summary>
  /// <p>Model for methods and signals to control unity logging</p>
  /// </summary>
  public sealed class ConsoleLogging : RdBindableBase
  {
    #region Constants, Statics and Descriptors
    
    /// <summary>
    /// Same shape as the PlayControls reader: the RdId, then the LogEvent signal, then lastPlayTime
    /// and lastInitTime, mirroring Write.
    /// </summary>
    public static CtxReadDelegate<ConsoleLogging> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var _id = RdId.Read(reader);
      // Each LogEvent on this signal goes through LogEvent.Read and LogEvent.Write, so any change
      // to that type's wire layout also changes what this signal sends.
      var onConsoleLogEvent = RdSignal<LogEvent>.Read(ctx, reader, LogEvent.Read, LogEvent.Write);
      var lastPlayTime = RdProperty<long>.Read(ctx, reader, Rd.Impl.Serializers.ReadLong, Rd.Impl.Serializers.WriteLong);
      var lastInitTime = RdProperty<long>.Read(ctx, reader, Rd.Impl.Serializers.ReadLong, Rd.Impl.Serializers.WriteLong);
      return new ConsoleLogging(onConsoleLogEvent, lastPlayTime, lastInitTime).WithId(_id);
    };
    
    public static CtxWriteDelegate<ConsoleLogging> Write = (SerializationCtx ctx, UnsafeWriter writer, ConsoleLogging value) => 
    {
      value.RdId.Write(writer);
      RdSignal<LogEvent>.Write(ctx, writer, value._OnConsoleLogEvent);
      RdProperty<long>.Write(ctx, writer, value._LastPlayTime);
      RdProperty<long>.Write(ctx, writer, value._LastInitTime);
    };
    #endregion
    
    #region Fields
    
    [NotNull]
    private readonly RdSignal<LogEvent> _OnConsoleLogEvent;
    
    [NotNull]
    private readonly RdProperty<long> _LastPlayTime;
    
    [NotNull]
    private readonly RdProperty<long> _LastInitTime;
    
    /// <summary>
    /// LogEvent.Read and LogEvent.Write are read as field values when this constructor runs.
    /// Reading a static field makes LogEvent's static initializers run first, so the delegates are
    /// already assigned here.
    /// </summary>
    public ConsoleLogging() : this(new RdSignal<LogEvent>(LogEvent.Read, LogEvent.Write), new RdProperty<long>(Rd.Impl.Serializers.ReadLong, Rd.Impl.Serializers.WriteLong), new RdProperty<long>(Rd.Impl.Serializers.ReadLong, Rd.Impl.Serializers.WriteLong))
    {
    }
    
    private ConsoleLogging([NotNull] RdSignal<LogEvent> onConsoleLogEvent, [NotNull] RdProperty<long> lastPlayTime, [NotNull] RdProperty<long> lastInitTime) : base()
    {
      if (onConsoleLogEvent == null) throw new ArgumentNullException("onConsoleLogEvent");
      if (lastPlayTime == null) throw new ArgumentNullException("lastPlayTime");
      if (lastInitTime == null) throw new ArgumentNullException("lastInitTime");
      
      _OnConsoleLogEvent = onConsoleLogEvent;
      _LastPlayTime = lastPlayTime;
      _LastInitTime = lastInitTime;
      _LastPlayTime.OptimizeNested = true;
      _LastInitTime.OptimizeNested = true;
      BindableChildren.Add(new KeyValuePair<string, object>("onConsoleLogEvent", _OnConsoleLogEvent));
      BindableChildren.Add(new KeyValuePair<string, object>("lastPlayTime", _LastPlayTime));
      BindableChildren.Add(new KeyValuePair<string, object>("lastInitTime", _LastInitTime));
    }
    #endregion
    
    #region Properties
    
    /// <summary>
    /// Exposed as ISignal, which offers subscribers each fired LogEvent but no current value,
    /// unlike the two IViewableProperty members below.
    /// </summary>
    [NotNull]
    public ISignal<LogEvent> OnConsoleLogEvent
    {
      get
      {
        return _OnConsoleLogEvent;
      }
    }
    
    [NotNull]
    public IViewableProperty<long> LastPlayTime
    {
      get
      {
        return _LastPlayTime;
      }
    }
    
    [NotNull]
    public IViewableProperty<long> LastInitTime
    {
      get
      {
        return _LastInitTime;
      }
    }
    #endregion
    
    #region Primary methods
    
    /// <summary>
    /// Lists the signal and both long properties under their registered names. ToString below
    /// reuses this output on one line.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("ConsoleLogging (");
      using (printer.IndentCookie())
      {
        printer.Print("onConsoleLogEvent = "); _OnConsoleLogEvent.PrintEx(printer); printer.Println();
        printer.Print("lastPlayTime = "); _LastPlayTime.PrintEx(printer); printer.Println();
        printer.Print("lastInitTime = "); _LastInitTime.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    //custom toString
    public override string ToString()
    {
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
  }
  
  /// <summary>
  /// Model for log event
  /// </summary>
  public sealed class LogEvent : IPrintable, IEquatable<LogEvent>
  {
    #region Constants, Statics and Descriptors
    
    /// <summary>
    /// Reads time, type, mode, message and stack trace in the same order Write uses. There is no
    /// RdId because LogEvent is a plain value, not a bindable object.
    /// </summary>
    public static CtxReadDelegate<LogEvent> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var time = reader.ReadLong();
      // The enums travel as ints. A C# cast from int does not check that the number names a
      // declared member, so an unknown value from the other side becomes an unnamed enum value
      // instead of failing.
      var type = (LogEventType)reader.ReadInt();
      var mode = (LogEventMode)reader.ReadInt();
      var message = reader.ReadString();
      var stackTrace = reader.ReadString();
      return new LogEvent(time, type, mode, message, stackTrace);
    };
    
    public static CtxWriteDelegate<LogEvent> Write = (SerializationCtx ctx, UnsafeWriter writer, LogEvent value) => 
    {
      writer.Write(value.Time);
      // This cast to int pairs with the cast back in Read, so renumbering LogEventType or
      // LogEventMode members changes what the other side decodes.
      writer.Write((int)value.Type);
      writer.Write((int)value.Mode);
      writer.Write(value.Message);
      writer.Write(value.StackTrace);
    };
    #endregion
    
    #region Properties
    
    public long Time { get; private set; }
    
    public LogEventType Type { get; private set; }
    
    public LogEventMode Mode { get; private set; }
    
    [NotNull]
    public string Message { get; private set; }
    
    [NotNull]
    public string StackTrace { get; private set; }
    #endregion
    
    #region Primary methods
    
    /// <summary>
    /// Only the two strings are null-checked; Time, Type and Mode accept any value.
    /// </summary>
    public LogEvent(long time, LogEventType type, LogEventMode mode, [NotNull] string message, [NotNull] string stackTrace)
    {
      if (message == null) throw new ArgumentNullException("message");
      if (stackTrace == null) throw new ArgumentNullException("stackTrace");
      
      this.Time = time;
      this.Type = type;
      this.Mode = mode;
      this.Message = message;
      this.StackTrace = stackTrace;
    }
    
    /// <summary>
    /// The outputs mirror the constructor's order, so var (time, type, mode, message, stackTrace) =
    /// logEvent unpacks all five fields.
    /// </summary>
    public void Deconstruct(out long time, out LogEventType type, out LogEventMode mode, [NotNull] out string message, [NotNull] out string stackTrace)
    {
      time = Time;
      type = Type;
      mode = Mode;
      message = Message;
      stackTrace = StackTrace;
    }
    
    
    
    
    public override string ToString()
    {
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
    
    public void Print(PrettyPrinter printer)
    {
      printer.Println("LogEvent (");
      using (printer.IndentCookie())
      {
        printer.Print("time = "); Time.PrintEx(printer); printer.Println();
        printer.Print("type = "); Type.PrintEx(printer); printer.Println();
        printer.Print("mode = "); Mode.PrintEx(printer); printer.Println();
        printer.Print("message = "); Message.PrintEx(printer); printer.Println();
        printer.Print("stackTrace = "); StackTrace.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    #region Equals
    
    public override bool Equals(object obj) 
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((LogEvent) obj);
    }
    
    /// <summary>
    /// Value equality over all five fields. The string == operator compares contents, so two events
    /// built from separate but equal strings are equal.
    /// </summary>
    public bool Equals(LogEvent other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return Time == other.Time && Type == other.Type && Mode == other.Mode && Message == other.Message && StackTrace == other.StackTrace;
    }
    
    /// <summary>
    /// Folds the five fields with factor 31, in the same order Equals checks them, with the enums
    /// entering as their int values. For example, take Time 0, Type 1, Mode 2, and strings that
    /// hash to 0. The hash then goes 0, 1, 1*31+2 = 33, 33*31 = 1023, 1023*31 = 31713. The
    /// unchecked block lets long sums wrap instead of throwing.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = (hash * 31) + Time.GetHashCode();
        hash = (hash * 31) + (int) Type;
        hash = (hash * 31) + (int) Mode;
        hash = (hash * 31) + Message.GetHashCode();
        hash = (hash * 31) + StackTrace.GetHashCode();
        return hash;
      }
    }
    #endregion
  }
  
  public static class Library
  {
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
    {
      // Hands this same method to RegisterToplevelOnce, keyed by typeof(Library). The types
      // registration region below is empty, so no per-type serializers are added here.
      serializers.RegisterToplevelOnce(typeof(Library), RegisterDeclaredTypesSerializers);
    }
    
    #region Types Registration
    
    #endregion
  }
}
