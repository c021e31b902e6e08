#region

using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Application.UI.Extensions;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.CodeGenerator;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

#endregion

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  public static class CodeDomExtensions
  {
    /// <summary>
    /// TypeNameHandling.All writes a $type entry for each object so the reader can rebuild the
    /// concrete CodeDom subclasses rather than their declared base types.
    /// </summary>
    private static string SerializeList([NotNull] this IReadOnlyCollection<CodeObject> compileUnit)
    {
      return JsonConvert.SerializeObject(compileUnit, Formatting.Indented, new JsonSerializerSettings
      {
        TypeNameHandling = TypeNameHandling.All,
        FloatParseHandling = FloatParseHandling.Double
      });
    }

    // ReSharper disable once InconsistentNaming
    internal static Tuple<string, string> ToTransferableInfo(this CodeCompileUnit compileUnit)
    {
      // Requires at least one namespace holding at least one type; an empty collection at either
      // index makes the indexer throw.
      var type = compileUnit.Namespaces[0].Types[0];
      CodeMemberMethod? method = null;
      var fields = new List<CodeMemberField>();

      foreach (CodeTypeMember member in type.Members)
      {
        // Methods never reach the field checks; only one named InitializeComponent is kept, the
        // last one if several share the name, and method stays null if there is none.
        if (member is CodeMemberMethod currentMethod)
        {
          if (member.Name == "InitializeComponent")
            method = currentMethod;
          continue;
        }

        if (!(member is CodeMemberField field))
          continue;

        // Every field except the one named "components" is kept, in member order.
        if (!field.Name.Equals("components"))
          fields.Add(field);
      }

      // ReSharper disable once AssignNullToNotNullAttribute
      return new Tuple<string, string>(GenerateCode(method), SerializeList(fields));
    }

    /// <summary>
    /// Renders only the member itself, not its enclosing type, into a string using C-style bracing.
    /// </summary>
    [NotNull]
    private static string GenerateCode(this CodeMemberMethod method)
    {
      using var stringWriter = new StringWriter();

      var options = new CodeGeneratorOptions
      {
        BracingStyle = "C"
      };


      var generator = new JetCSharpCodeGenerator();
      generator.GenerateCodeFromMember(method, stringWriter, options);
      return stringWriter.ToString();
    }

    [CanBeNull]
    public static CodeCompileUnit? TryGetCompileUnit(
      this string compileUnit)
    {
      // JSON text of null yields null here, which is why the result is nullable.
      var codeObject = JsonConvert.DeserializeObject<CodeCompileUnit>(compileUnit,
        new JsonSerializerSettings
        {
          TypeNameHandling = TypeNameHandling.All,
          Converters = new List<JsonConverter>
          {
            new Int32Converter(),
            new ReferenceTypeConverter()
          },
          FloatParseHandling = FloatParseHandling.Double
        });
      return codeObject;
    }
  }

  internal class Int32Converter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
      serializer.Serialize(writer, value);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
      // Json.NET reads integer tokens as long, so a value like 5 held in an object-typed slot
      // would arrive as long 5; this turns it into int 5, and Convert.ToInt32 throws
      // OverflowException for values outside int range.
      if (reader.TokenType == JsonToken.Integer) return Convert.ToInt32(reader.Value);
      return serializer.Deserialize(reader);
    }

    public override bool CanConvert(Type objectType)
    {
      // Including object routes untyped slots through this converter so their integers are
      // narrowed too.
      return objectType == typeof(int) || objectType == typeof(long) || objectType == typeof(object);
    }
  }

  internal class ReferenceTypeConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
      serializer.Serialize(writer, value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
      return serializer.Deserialize(reader);
    }

    public override bool CanConvert(Type objectType)
    {
      // Matches CodeObject subclasses only; value types are excluded before the inheritance check.
      return !objectType.IsValueType && objectType.Inherits(typeof(CodeObject));
    }
  }
}
