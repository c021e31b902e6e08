// Stand-in for the platform's reflection helpers: set a field or property by name, public or not.
using System;
using System.Reflection;

namespace JetBrains.Reflection
{
  public static class ReflectionEx
  {
    private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void SetDynamicFieldOrProperty(this object target, string name, object? value)
    {
      for (var type = target.GetType(); type != null; type = type.BaseType)
      {
        if (type.GetField(name, AnyInstance | BindingFlags.DeclaredOnly) is { } field)
        {
          field.SetValue(target, value);
          return;
        }
        if (type.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly) is { } property)
        {
          property.SetValue(target, value);
          return;
        }
      }
      throw new MissingMemberException(target.GetType().FullName, name);
    }
  }
}
