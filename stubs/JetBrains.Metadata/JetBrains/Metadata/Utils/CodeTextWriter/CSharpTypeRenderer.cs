// Stand-in for the host metadata reader's C# type writer.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils.CodeTextWriter
{
  public static class CSharpTypeRenderer
  {
    private static readonly Dictionary<string, string> ourKeywords = new()
    {
      ["System.Boolean"] = "bool", ["System.Byte"] = "byte", ["System.SByte"] = "sbyte", ["System.Char"] = "char",
      ["System.Int16"] = "short", ["System.UInt16"] = "ushort", ["System.Int32"] = "int", ["System.UInt32"] = "uint",
      ["System.Int64"] = "long", ["System.UInt64"] = "ulong", ["System.Single"] = "float", ["System.Double"] = "double",
      ["System.Decimal"] = "decimal", ["System.String"] = "string", ["System.Object"] = "object", ["System.Void"] = "void",
    };

    /// <summary>The type as C# writes it (int, List&lt;string&gt;, int[,]), its namespace left out when asked.</summary>
    public static string RenderToCSharp(this IMetadataType type, bool withoutNamespace = false)
    {
      switch (type)
      {
        case IMetadataArrayType array:
          return array.ElementType.RenderToCSharp(withoutNamespace) + "[" + new string(',', (int) array.Rank - 1) + "]";
        case IMetadataPointerType pointer:
          return pointer.Type.RenderToCSharp(withoutNamespace) + "*";
        case IMetadataClassType { Type: { } info } classType:
          if (ourKeywords.TryGetValue(info.FullName, out var keyword))
            return keyword;
          var name = withoutNamespace ? info.Name : info.FullName;
          var tick = name.IndexOf('`');
          if (tick >= 0)
            name = name.Substring(0, tick);
          return classType.Arguments.Length == 0
            ? name
            : name + "<" + string.Join(", ", classType.Arguments.Select(argument => argument.RenderToCSharp(withoutNamespace))) + ">";
        default:
          return type.FullName;
      }
    }
  }
}
