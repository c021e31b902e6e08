using System.Collections.Generic;
using System.Text;

namespace Mono.Debugging.Soft.Utils
{
  public static class TypeNamingUtil
  {
    /// <summary>
    /// The C# form of the runtime's type name in [start, start + length): generic arguments in angle brackets without
    /// their assembly names or arity marks (List`1[[System.Int32, mscorlib]] gives List&lt;Int32&gt;), each name with its
    /// namespace only when asked for.
    /// </summary>
    public static string GetDisplayTypeName(string typeName, int start, int length, bool showFullyQualifiedTypeName)
    {
      var text = typeName.Substring(start, length);
      var open = text.IndexOf('[');
      var name = StripArity(open < 0 ? text : text.Substring(0, open));
      if (!showFullyQualifiedTypeName)
        name = name.Substring(name.LastIndexOf('.') + 1);
      if (open < 0 || open + 1 < text.Length && text[open + 1] is ']' or ',')
        return name + (open < 0 ? "" : text.Substring(open));
      var arguments = new List<string>();
      var depth = 0;
      var argumentStart = -1;
      for (var i = open + 1; i < text.Length && depth >= 0; i++)
      {
        var c = text[i];
        if (c == '[' && depth++ == 0) argumentStart = i + 1;
        else if (c == ']' && --depth == 0)
        {
          var argument = text.Substring(argumentStart, i - argumentStart);
          var comma = TopLevelComma(argument);
          argument = comma < 0 ? argument : argument.Substring(0, comma);
          arguments.Add(GetDisplayTypeName(argument, 0, argument.Length, showFullyQualifiedTypeName));
        }
      }
      return new StringBuilder(name).Append('<').Append(string.Join(", ", arguments)).Append('>').ToString();
    }

    private static string StripArity(string name)
    {
      var tick = name.IndexOf('`');
      return tick < 0 ? name : name.Substring(0, tick);
    }

    private static int TopLevelComma(string text)
    {
      var depth = 0;
      for (var i = 0; i < text.Length; i++)
        if (text[i] == '[') depth++;
        else if (text[i] == ']') depth--;
        else if (text[i] == ',' && depth == 0) return i;
      return -1;
    }
  }
}
