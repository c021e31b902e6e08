using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// A test request: set an image from a file as a control's background through the resource editor.
  /// </summary>
  public sealed class TestResourceGenerationInfo
  {
    public TestResourceGenerationInfo(string control, TestResource resource)
    {
      Control = control;
      Resource = resource;
    }

    public string Control { get; }

    public TestResource Resource { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static TestResourceGenerationInfo Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new TestResourceGenerationInfo(reader.ReadString(), TestResource.Read(ctx, reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, TestResourceGenerationInfo value)
    {
      writer.Write(value != null);
      if (value == null) return;
      writer.Write(value.Control);
      TestResource.Write(ctx, writer, value.Resource);
    }

    public override string ToString() => "TestResourceGenerationInfo(" + "Control = " + Show(Control) + ", " + "Resource = " + Show(Resource) + ")";

    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
