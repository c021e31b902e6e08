// Stand-in for the host metadata reader's type name writer.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils.CodeTextWriter
{
  public static class TypeNameFormatter
  {
    /// <summary>The type's name as the runtime writes it, e.g. System.Int32[].</summary>
    public static string FormatTypeNameClrStyle(this IMetadataType type)
    {
      return type.FullName;
    }
  }
}
