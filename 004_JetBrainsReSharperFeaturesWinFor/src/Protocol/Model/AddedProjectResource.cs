/*
 * Carries one added resource file between the designer and the IDE as four strings. The static
 * Write and Read pair writes and reads them in the same order, with a leading flag that lets null
 * travel.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// A file that the resource editor added to a project resx: the IDE copies it into the project.
  /// </summary>
  public sealed class AddedProjectResource
  {
    public AddedProjectResource(string resourcePath, string resourceName, string resxRelativePath, string typeName)
    {
      ResourcePath = resourcePath;
      ResourceName = resourceName;
      ResxRelativePath = resxRelativePath;
      TypeName = typeName;
    }

    public string ResourcePath { get; }

    public string ResourceName { get; }

    public string ResxRelativePath { get; }

    public string TypeName { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static AddedProjectResource Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new AddedProjectResource(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString());

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, AddedProjectResource value)
    {
      // False here stands for null; Read then returns null without reading any field.
      writer.Write(value != null);
      if (value == null) return;
      // This order must match the order of Read's constructor arguments, or values land in the
      // wrong properties.
      writer.Write(value.ResourcePath);
      writer.Write(value.ResourceName);
      writer.Write(value.ResxRelativePath);
      writer.Write(value.TypeName);
    }

    public override string ToString() => "AddedProjectResource(" + "ResourcePath = " + Show(ResourcePath) + ", " + "ResourceName = " + Show(ResourceName) + ", " + "ResxRelativePath = " + Show(ResxRelativePath) + ", " + "TypeName = " + Show(TypeName) + ")";

    /// <summary>
    /// Collections print as their items joined in brackets, so an array of "a" and "b" shows as [a,
    /// b]; strings print as is and null prints as "null".
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
