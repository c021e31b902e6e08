/*
 * Wraps a test resource's FilePath for the protocol. Write puts a presence flag and then calls
 * FilePath.Write, which adds its own flag. A non-null resource with a null path therefore reads
 * back as a resource whose Path is null.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// A resource file that a test adds.
  /// </summary>
  public sealed class TestResource
  {
    public TestResource(FilePath path)
    {
      Path = path;
    }

    public FilePath Path { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static TestResource Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new TestResource(FilePath.Read(ctx, reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, TestResource value)
    {
      writer.Write(value != null);
      if (value == null) return;
      FilePath.Write(ctx, writer, value.Path);
    }

    public override string ToString() => "TestResource(" + "Path = " + Show(Path) + ")";

    /// <summary>
    /// Path prints through FilePath.ToString, e.g. "TestResource(Path = FilePath(Path = a.png,
    /// IsRelative = True))".
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
