/*
 * Carries one edit's result from the designer: two strings, the changed resx files and the changed
 * elements, serialized after a null flag. Write nests the DesignerResourceFile and
 * DesignerChangedElements writers, and Read calls their readers in the same order. Each part's
 * framing must therefore match on both ends.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// What the designer sends back after an edit: the InitializeComponent code, the fields as JSON, the resx files that changed and the changed elements.
  /// </summary>
  public sealed class DesignerStructureUpdate
  {
    public DesignerStructureUpdate(string initializeComponent, string fields, DesignerResourceFile[] resources, DesignerChangedElements changedElements)
    {
      InitializeComponent = initializeComponent;
      Fields = fields;
      Resources = resources;
      ChangedElements = changedElements;
    }

    public string InitializeComponent { get; }

    public string Fields { get; }

    public DesignerResourceFile[] Resources { get; }

    public DesignerChangedElements ChangedElements { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static DesignerStructureUpdate Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new DesignerStructureUpdate(reader.ReadString(), reader.ReadString(), ReadArray(reader, () => DesignerResourceFile.Read(ctx, reader)), DesignerChangedElements.Read(ctx, reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, DesignerStructureUpdate value)
    {
      writer.Write(value != null);
      if (value == null) return;
      writer.Write(value.InitializeComponent);
      writer.Write(value.Fields);
      // A count of -1 stands for a null array and 0 for an empty one; each item then carries its
      // own null flag.
      writer.Write(value.Resources?.Length ?? -1); if (value.Resources != null) foreach (var item in value.Resources) { DesignerResourceFile.Write(ctx, writer, item); }
      // Written last with no count; its own null flag lets Read return null for it.
      DesignerChangedElements.Write(ctx, writer, value.ChangedElements);
    }

    private static T[] ReadArray<T>(UnsafeReader reader, System.Func<T> read)
    {
      // With a count of 2, two resource files are read; a negative count gives null.
      var count = reader.ReadInt();
      return count < 0 ? null : Enumerable.Range(0, count).Select(_ => read()).ToArray();
    }

    public override string ToString() => "DesignerStructureUpdate(" + "InitializeComponent = " + Show(InitializeComponent) + ", " + "Fields = " + Show(Fields) + ", " + "Resources = " + Show(Resources) + ", " + "ChangedElements = " + Show(ChangedElements) + ")";

    /// <summary>
    /// Resources print as a bracketed list built from each file's ToString; ChangedElements prints
    /// through its own ToString.
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
