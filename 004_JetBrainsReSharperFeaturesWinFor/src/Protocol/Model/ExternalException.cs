/*
 * Carries a designer process error and its presentation over the protocol. Write emits a presence
 * flag, then the message, the stack trace and the presentation as an int. Read consumes them in
 * the same order, so any change to one must be made in the other.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// An error of the designer process, with how the IDE should present it.
  /// </summary>
  public sealed class ExternalException
  {
    public ExternalException(string message, string stackTrace, ExceptionPresentation presentation)
    {
      Message = message;
      StackTrace = stackTrace;
      Presentation = presentation;
    }

    public string Message { get; }

    public string StackTrace { get; }

    public ExceptionPresentation Presentation { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static ExternalException Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new ExternalException(reader.ReadString(), reader.ReadString(), (ExceptionPresentation)reader.ReadInt());

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, ExternalException value)
    {
      writer.Write(value != null);
      // A null value is written as the false flag alone, and Read turns that flag back into null.
      if (value == null) return;
      writer.Write(value.Message);
      writer.Write(value.StackTrace);
      // The enum travels as its int value, so reordering ExceptionPresentation members changes how
      // both sides read existing numbers.
      writer.Write((int)value.Presentation);
    }

    public override string ToString() => "ExternalException(" + "Message = " + Show(Message) + ", " + "StackTrace = " + Show(StackTrace) + ", " + "Presentation = " + Show(Presentation) + ")";

    /// <summary>
    /// All fields here are strings or an enum, so they print through ToString; a null field prints
    /// "null".
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
