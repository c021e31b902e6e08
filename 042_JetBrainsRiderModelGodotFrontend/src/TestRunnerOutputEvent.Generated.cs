/*
 * Defines an immutable message made of a port, an event type and a text, carried by the model's
 * test-runner output signal. Equality compares all three fields, and the hash folds them with
 * multiplier 31. Read and Write serialize port, type and message in that order, writing the enum
 * as its int value.
 */
#pragma warning disable 162
using System;
using JetBrains.Annotations;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  public sealed class TestRunnerOutputEvent : IPrintable, IEquatable<TestRunnerOutputEvent>
  {
    public int Port { get; private set; }
    public TestRunnerOutputEventType Type { get; private set; }
    [NotNull] public string Message { get; private set; }
    
    /// <summary>
    /// A null message throws, but an empty message is accepted, and the port is stored without any
    /// range check.
    /// </summary>
    public TestRunnerOutputEvent (int port, TestRunnerOutputEventType type, [NotNull] string message)
    {
      if (message == null) throw new System.ArgumentNullException("message");
      Port = port;
      Type = type;
      Message = message;
    }
    
    public void Deconstruct(out int port, out TestRunnerOutputEventType type, [NotNull] out string message)
    {
      port = Port;
      type = Type;
      message = Message;
    }
    
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (this.GetType() != obj.GetType()) return false;
      return Equals((TestRunnerOutputEvent) obj);
    }
    
    public bool Equals(TestRunnerOutputEvent other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      // The message compares by ordinal value through ==.
      return Port == other.Port && Type == other.Type && Message == other.Message;
    }
    
    /// <summary>
    /// An int's hash is its own value, and the enum contributes its int value. Example: port 5,
    /// type value 1 and message hash m give ((0*31+5)*31+1)*31+m = 4836+m, wrapping on overflow.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + Port.GetHashCode();
        hash = hash * 31 + (int) Type;
        hash = hash * 31 + Message.GetHashCode();
        return hash;
      }
    }
    #region Serializer
    
    public static JetBrains.Rd.CtxReadDelegate<TestRunnerOutputEvent> Read = (ctx, reader) =>
    {
      var port = reader.ReadInt();
      // The cast accepts any int, even one that matches no named enum member.
      var type = (TestRunnerOutputEventType)reader.ReadInt();
      var message = reader.ReadString();
      return new TestRunnerOutputEvent(port, type, message);
    };
    
    /// <summary>
    /// The field order here must stay in step with Read: port, then type as an int, then message.
    /// </summary>
    public static JetBrains.Rd.CtxWriteDelegate<TestRunnerOutputEvent> Write = (ctx, writer, value) =>
    {
      writer.Write(value.Port);
      writer.Write((int)value.Type);
      writer.Write(value.Message);
    };
    #endregion
    
    #region Additional methods
    /// <summary>
    /// Type is printed through PrintEx on the enum value itself.
    /// </summary>
    public void Print(PrettyPrinter printer)
    {
      printer.Println("TestRunnerOutputEvent (");
      using(printer.IndentCookie())
      {
        printer.Print("port = "); Port.PrintEx(printer); printer.Println();
        printer.Print("type = "); Type.PrintEx(printer); printer.Println();
        printer.Print("message = "); Message.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
}
