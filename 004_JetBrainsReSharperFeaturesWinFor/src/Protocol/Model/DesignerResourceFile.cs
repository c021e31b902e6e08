using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// The resx file of one culture of the designed form (the invariant culture has an empty name).
  /// </summary>
  public sealed class DesignerResourceFile
  {
    public DesignerResourceFile(string culture, byte[] fileText)
    {
      Culture = culture;
      FileText = fileText;
    }

    public string Culture { get; }

    public byte[] FileText { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static DesignerResourceFile Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new DesignerResourceFile(reader.ReadString(), JetBrains.Rd.Impl.Serializers.ReadByteArray(ctx, reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, DesignerResourceFile value)
    {
      writer.Write(value != null);
      if (value == null) return;
      writer.Write(value.Culture);
      JetBrains.Rd.Impl.Serializers.WriteByteArray(ctx, writer, value.FileText);
    }

    public override string ToString() => "DesignerResourceFile(" + "Culture = " + Show(Culture) + ", " + "FileText = " + Show(FileText) + ")";

    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
