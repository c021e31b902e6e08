/*
 * Parses a reflection-style type name into a class type reference by recursive descent, with every
 * step sharing one position index. ParseType reads a name up to '[', ',' or ']'. It then reads any
 * bracketed generic arguments, each parsed recursively with ']' as its stop, and an optional
 * assembly part. It takes the generic parameter count from the backtick suffix. ParseTypeName
 * throws FormatException unless the whole string is consumed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Parses CLR type names as reflection writes them: "Ns.Outer+Inner`2[[Arg1, Asm],[Arg2]], Assembly, Version=...".
  /// </summary>
  public static class TypeNamesUtil
  {
    public static IMetadataType ParseTypeName(this string typeName)
    {
      var position = 0;
      var type = ParseType(typeName, ref position);
      // Leftover text fails here: for "A]", ParseType stops at index 1.
      if (position != typeName.Length)
        throw new FormatException($"Unexpected '{typeName.Substring(position)}' in type name '{typeName}'");
      return type;
    }

    private static IMetadataClassType ParseType(string text, ref int position, char stop = '\0')
    {
      var start = position;
      while (position < text.Length && text[position] != '[' && text[position] != ',' && text[position] != ']')
        position++;
      var name = text.Substring(start, position - start).Trim();
      if (name.Length == 0)
        throw new FormatException($"No type name at {start} in '{text}'");

      var arguments = new List<IMetadataType>();
      // Generic arguments need "[[". A single '[', as in "System.Int32[]", is not consumed, so
      // parsing stops there and ParseTypeName throws.
      if (position + 1 < text.Length && text[position] == '[' && text[position + 1] == '[')
      {
        position++;
        while (position < text.Length && text[position] == '[')
        {
          position++;
          arguments.Add(ParseType(text, ref position, ']'));
          Expect(text, ref position, ']');
          if (position < text.Length && text[position] == ',') position++;
        }
        Expect(text, ref position, ']');
      }

      AssemblyNameInfo assembly = null;
      if (position < text.Length && text[position] == ',')
      {
        // Inside an argument, the assembly name runs to the next ']'; at top level it runs to the
        // end. For "[[A, Asm]]", the inner call parses "Asm" and stops on the ']' that Expect then
        // consumes.
        var end = stop == '\0' ? text.Length : text.IndexOf(stop, position);
        if (end < 0) throw new FormatException($"Missing '{stop}' in type name '{text}'");
        assembly = AssemblyNameInfo.Parse(text.Substring(position + 1, end - position - 1).Trim());
        position = end;
      }

      var tick = name.LastIndexOf('`');
      // "List`1" gives 1 even when no argument list follows; a suffix that is not a number gives
      // 0.
      var parameterCount = tick < 0 || !int.TryParse(name.Substring(tick + 1), out var count) ? 0 : count;
      return new JetMetadataGenericClassType(new JetMetadataParsedTypeInfo(name, parameterCount, assembly), arguments.ToArray());
    }

    private static void Expect(string text, ref int position, char expected)
    {
      if (position >= text.Length || text[position] != expected)
        throw new FormatException($"Expected '{expected}' at {position} in type name '{text}'");
      position++;
    }
  }
}
