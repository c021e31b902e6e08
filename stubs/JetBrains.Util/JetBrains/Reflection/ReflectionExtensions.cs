// Stand-in for the platform's reflection helpers that read fields and properties and call methods by name, public or not.
using System;
using System.Linq;
using System.Reflection;

namespace JetBrains.Reflection
{
  public static class ReflectionExtensions
  {
    private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>The field's value, looked up from <paramref name="declaringType"/> (or the object's type) through its bases; null when there is none.</summary>
    public static object? GetDynamicField(this object? target, string name, Type? declaringType = null)
    {
      for (var type = declaringType ?? target?.GetType(); target != null && type != null; type = type.BaseType)
        if (type.GetField(name, AnyInstance | BindingFlags.DeclaredOnly) is { } field)
          return field.GetValue(target);
      return null;
    }

    public static T? GetDynamicField<T>(this object? target, string name) where T : class => target.GetDynamicField(name) as T;

    public static void SetDynamicFieldOrProperty(this object target, Type declaringType, string name, object? value)
    {
      if (declaringType.GetField(name, AnyInstance) is { } field)
        field.SetValue(target, value);
      else if (declaringType.GetProperty(name, AnyInstance) is { } property)
        property.SetValue(target, value);
      else
        throw new MissingMemberException(declaringType.FullName, name);
    }

    public static T GetDynamicProperty<T>(this object target, string name, OnError onError)
    {
      var property = Members(target, t => t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly));
      if (property == null)
        return onError == OnError.Throw ? throw new MissingMemberException(target.GetType().FullName, name) : default!;
      return (T)property.GetValue(target);
    }

    /// <summary>Calls the instance method of that name whose parameters take the arguments.</summary>
    public static object? InvokeDynamicMethodInfo(this object target, string name, OnError onError, params object?[] args)
    {
      var method = Members(target, t => t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && Fits(m, args)));
      if (method == null)
        return onError == OnError.Throw ? throw new MissingMethodException(target.GetType().FullName, name) : null;
      return method.Invoke(target, args);
    }

    private static TMember? Members<TMember>(object target, Func<Type, TMember?> find) where TMember : class
    {
      for (var type = target.GetType(); type != null; type = type.BaseType)
        if (find(type) is { } member)
          return member;
      return null;
    }

    private static bool Fits(MethodInfo method, object?[] args)
    {
      var parameters = method.GetParameters();
      return parameters.Length == args.Length && parameters.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(x => x);
    }
  }
}
