using System.Text;

namespace DPA.Core.Util
{
  /// <summary>
  /// Turns a runtime type name (namespace, nested '+', generic arity '`1' and argument lists '[[...]]') into the name
  /// shown with an issue, e.g. "System.Collections.Generic.List`1[[System.Int32, mscorlib]]" into "List&lt;Int32&gt;".
  /// </summary>
  public static class IssueTypeNameConverter
  {
    public static string Convert(string typeName, bool withNamespace)
    {
      if (typeName == null)
        return null;
      var builder = new StringBuilder();
      var index = 0;
      Append(typeName, ref index, withNamespace, builder);
      return builder.ToString();
    }

    /// <summary>
    /// The namespace of the outermost type, or an empty string for a type without one.
    /// </summary>
    public static string GetNamespace(string typeName)
    {
      if (typeName == null)
        return null;
      var name = typeName.Split('`', '[', '<', '+')[0];
      var dot = name.LastIndexOf('.');
      return dot < 0 ? "" : name.Substring(0, dot);
    }

    private static void Append(string name, ref int index, bool withNamespace, StringBuilder builder)
    {
      var start = builder.Length;
      while (index < name.Length && name[index] != '`' && name[index] != '[' && name[index] != ']' && name[index] != ',')
      {
        var c = name[index++];
        if (c == '.' && !withNamespace)
          builder.Length = start;
        else
          builder.Append(c == '+' ? '.' : c);
      }

      if (index < name.Length && name[index] == '`')
        while (++index < name.Length && char.IsDigit(name[index])) { }
      if (index + 1 < name.Length && name[index] == '[' && name[index + 1] == '[')
      {
        builder.Append('<');
        index++;
        while (index < name.Length && name[index] == '[')
        {
          index++;
          Append(name, ref index, withNamespace, builder);
          // skips the assembly part of the argument up to its closing bracket
          for (var depth = 0; index < name.Length && (name[index] != ']' || depth > 0); index++)
            depth += name[index] == '[' ? 1 : name[index] == ']' ? -1 : 0;
          index++;
          if (index < name.Length && name[index] == ',')
          {
            builder.Append(", ");
            index++;
          }
        }
        builder.Append('>');
        index++;
      }
    }
  }
}
