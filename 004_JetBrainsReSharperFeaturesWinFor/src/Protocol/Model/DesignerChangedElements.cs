/*
 * Carries the renamed and affected component lists between the two ends. A null flag covers the
 * whole object, and each array is framed by its count. Read and Write must keep the same order of
 * fields.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// The components renamed and the components changed, added or removed since the last update.
  /// </summary>
  public sealed class DesignerChangedElements
  {
    public DesignerChangedElements(DesignerRenamedElement[] renamedElements, string[] affectedElements)
    {
      RenamedElements = renamedElements;
      AffectedElements = affectedElements;
    }

    public DesignerRenamedElement[] RenamedElements { get; }

    public string[] AffectedElements { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static DesignerChangedElements Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new DesignerChangedElements(ReadArray(reader, () => DesignerRenamedElement.Read(ctx, reader)), ReadArray(reader, () => reader.ReadString()));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, DesignerChangedElements value)
    {
      writer.Write(value != null);
      if (value == null) return;
      // A length of -1 marks a null array, so null and empty arrays stay distinct on the wire.
      writer.Write(value.RenamedElements?.Length ?? -1); if (value.RenamedElements != null) foreach (var item in value.RenamedElements) { DesignerRenamedElement.Write(ctx, writer, item); }
      writer.Write(value.AffectedElements?.Length ?? -1); if (value.AffectedElements != null) foreach (var item in value.AffectedElements) { writer.Write(item); }
    }

    /// <summary>
    /// Shared framing for both arrays; each call to read consumes one item from the same reader.
    /// </summary>
    private static T[] ReadArray<T>(UnsafeReader reader, System.Func<T> read)
    {
      // A count of 3 calls read three times; any negative count returns null without reading any
      // items.
      var count = reader.ReadInt();
      return count < 0 ? null : Enumerable.Range(0, count).Select(_ => read()).ToArray();
    }

    /// <summary>
    /// Arrays print through Show as their items in brackets, so renamed elements appear through
    /// their own ToString.
    /// </summary>
    public override string ToString() => "DesignerChangedElements(" + "RenamedElements = " + Show(RenamedElements) + ", " + "AffectedElements = " + Show(AffectedElements) + ")";

    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
