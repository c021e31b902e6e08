using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.MetadataLite.API
{
  /// <summary>
  /// Turns the debuggee's debugger attributes into instances of the same attributes here: a type argument
  /// becomes its assembly-qualified name, an enum its value.
  /// </summary>
  public static class KnownAttributesEx
  {
    private static readonly Type[] ourKnownAttributes =
      { typeof(DebuggerTypeProxyAttribute), typeof(DebuggerBrowsableAttribute), typeof(DebuggableAttribute), typeof(DebuggerDisplayAttribute) };

    public static IEnumerable<Attribute> GetKnownAttributes(this IMetadataEntityLite entity) =>
      entity.CustomAttributes.Select(TryParseKnownAttribute).Where(a => a != null);

    /// <summary>Null for an attribute that is not known or whose arguments fit none of its constructors.</summary>
    [CanBeNull]
    public static Attribute TryParseKnownAttribute(this IMetadataCustomAttributeLite attribute)
    {
      var name = attribute.UsedConstructor?.DeclaringType.FullName;
      var type = ourKnownAttributes.FirstOrDefault(t => t.FullName == name);
      if (type == null)
        return null;

      var values = attribute.ConstructorArguments.Select(a => a.Value is IMetadataTypeLite t ? t.AssemblyQualifiedName : a.Value).ToArray();
      foreach (var constructor in type.GetConstructors())
      {
        var parameters = constructor.GetParameters();
        if (parameters.Length != values.Length || !TryConvert(parameters.Select(p => p.ParameterType).ToArray(), values, out var arguments))
          continue;

        var result = (Attribute) constructor.Invoke(arguments);
        foreach (var property in attribute.InitializedProperties)
        {
          var info = type.GetProperty(property.Property.Name);
          var value = property.Value.Value is IMetadataTypeLite t ? t.AssemblyQualifiedName : property.Value.Value;
          if (info?.CanWrite == true && TryConvert(new[] { info.PropertyType }, new[] { value }, out var converted))
            info.SetValue(result, converted[0]);
        }
        return result;
      }
      return null;
    }

    /// <summary>
    /// An assembly-level proxy applies to the type its target names: by assembly-qualified name, or by full name
    /// within the assembly that declares the attribute.
    /// </summary>
    public static bool CanBeAppliedToTypeLite(this DebuggerTypeProxyAttribute attribute, [CanBeNull] IMetadataAssemblyLite declaringAssembly,
      IMetadataTypeLite type, IStackFrame frame)
    {
      var target = attribute.TargetTypeName;
      if (string.IsNullOrEmpty(target))
        return false;
      var comma = target.IndexOf(',', target.LastIndexOf(']') + 1);
      var typeName = comma < 0 ? target : target.Substring(0, comma).Trim();
      var assemblyName = comma < 0 ? declaringAssembly?.Name : target.Substring(comma + 1).Split(',')[0].Trim();
      return type.GetGenericTypeDefinition().FullName == typeName && type.Assembly?.Name == assemblyName;
    }

    private static bool TryConvert(Type[] types, object[] values, out object[] converted)
    {
      converted = new object[values.Length];
      for (var i = 0; i < values.Length; i++)
      {
        var value = values[i];
        if (value == null || types[i].IsInstanceOfType(value))
          converted[i] = value;
        else if (types[i].IsEnum && value is IConvertible)
          converted[i] = Enum.ToObject(types[i], value);
        else
          return false;
      }
      return true;
    }
  }
}
