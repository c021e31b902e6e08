/*
 * Pairs a component's old and new name. Write emits a null flag followed by the two strings, and
 * Read takes them back in the same order.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// A component renamed on the surface.
  /// </summary>
  public sealed class DesignerRenamedElement
  {
    public DesignerRenamedElement(string oldName, string newName)
    {
      OldName = oldName;
      NewName = newName;
    }

    public string OldName { get; }

    public string NewName { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static DesignerRenamedElement Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new DesignerRenamedElement(reader.ReadString(), reader.ReadString());

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, DesignerRenamedElement value)
    {
      // Writes false for null, so Read returns null without reading either name.
      writer.Write(value != null);
      if (value == null) return;
      // Old name goes before new, the order in which Read passes them to the constructor; swapping
      // one side would reverse every rename.
      writer.Write(value.OldName);
      writer.Write(value.NewName);
    }

    public override string ToString() => "DesignerRenamedElement(" + "OldName = " + Show(OldName) + ", " + "NewName = " + Show(NewName) + ")";

    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
