using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// A file path as the IDE sends it; relative ones are relative to the project folder.
  /// </summary>
  public sealed class FilePath
  {
    public FilePath(string path, bool isRelative)
    {
      Path = path;
      IsRelative = isRelative;
    }

    public string Path { get; }

    public bool IsRelative { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static FilePath Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new FilePath(reader.ReadString(), reader.ReadBool());

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, FilePath value)
    {
      writer.Write(value != null);
      if (value == null) return;
      writer.Write(value.Path);
      writer.Write(value.IsRelative);
    }

    public override string ToString() => "FilePath(" + "Path = " + Show(Path) + ", " + "IsRelative = " + Show(IsRelative) + ")";

    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
