/*
 * Carries one project resx file across the protocol: its bytes, its path relative to the project
 * and its strongly typed class name. Write sends a presence flag and then the fields in
 * declaration order. Read takes them back in that same order.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// One resx file of the project resources (Properties/Resources.resx and the like), with its strongly typed class.
  /// </summary>
  public sealed class ProjectResourceInfo
  {
    public ProjectResourceInfo(byte[] content, string relativePath, string strongTypeName)
    {
      Content = content;
      RelativePath = relativePath;
      StrongTypeName = strongTypeName;
    }

    public byte[] Content { get; }

    public string RelativePath { get; }

    public string StrongTypeName { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static ProjectResourceInfo Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new ProjectResourceInfo(JetBrains.Rd.Impl.Serializers.ReadByteArray(ctx, reader), reader.ReadString(), reader.ReadString());

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, ProjectResourceInfo value)
    {
      writer.Write(value != null);
      if (value == null) return;
      // The content goes through the Rd byte-array serializer, which Read mirrors with
      // ReadByteArray before the two strings.
      JetBrains.Rd.Impl.Serializers.WriteByteArray(ctx, writer, value.Content);
      writer.Write(value.RelativePath);
      writer.Write(value.StrongTypeName);
    }

    public override string ToString() => "ProjectResourceInfo(" + "Content = " + Show(Content) + ", " + "RelativePath = " + Show(RelativePath) + ", " + "StrongTypeName = " + Show(StrongTypeName) + ")";

    /// <summary>
    /// Content is a byte array, so Show prints each byte. For example, content {1, 2} appears as
    /// "Content = [1, 2]", while the strings print as they are.
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
