// Stands in for the protocol framework's reflection activator: creates a model and gives each of its reactive auto-properties a live member with reflection serializers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rd.Reflection
{
  public class ReflectionRdActivator
  {
    private static readonly Dictionary<Type, MethodInfo> ourFactories = typeof(ReflectionRdActivator)
      .GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.Name.StartsWith("New"))
      .ToDictionary(m => m.ReturnType.GetGenericTypeDefinition());

    private readonly ReflectionSerializers mySerializers;

    public ReflectionRdActivator(ReflectionSerializers serializers)
    {
      mySerializers = serializers;
      serializers.Activator = this;
    }

    public T Activate<T>() => (T)Activate(typeof(T));

    public object Activate(Type type)
    {
      var model = System.Activator.CreateInstance(type, true);
      ReflectionInit(model);
      return model;
    }

    /// <summary>Fills each get-only auto-property of a reactive or model type and adds it to the children under its name.</summary>
    public void ReflectionInit(object model)
    {
      var bindable = (RdBindableBase)model;
      var types = new List<Type>();
      for (var t = model.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
      foreach (var type in types)
      foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
      {
        var field = type.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
        if (field == null || field.GetValue(model) != null) continue;
        var propertyType = property.PropertyType;
        object member;
        if (propertyType.IsGenericType && ourFactories.TryGetValue(propertyType.GetGenericTypeDefinition(), out var factory))
          member = factory.MakeGenericMethod(propertyType.GetGenericArguments()).Invoke(null, new object[] { mySerializers });
        else if (typeof(RdReflectionBindableBase).IsAssignableFrom(propertyType))
          member = Activate(propertyType);
        else
          continue;
        field.SetValue(model, member);
        bindable.BindableChildren.Add(new KeyValuePair<string, object>(property.Name, member));
      }
    }

    private static RdProperty<T> NewProperty<T>(ReflectionSerializers s) => new RdProperty<T>(s.GetReader<T>(), s.GetWriter<T>());

    private static RdSignal<T> NewSignal<T>(ReflectionSerializers s) => new RdSignal<T>(s.GetReader<T>(), s.GetWriter<T>());

    private static RdList<T> NewList<T>(ReflectionSerializers s) => new RdList<T>(s.GetReader<T>(), s.GetWriter<T>());

    private static RdMap<TK, TV> NewMap<TK, TV>(ReflectionSerializers s) =>
      new RdMap<TK, TV>(s.GetReader<TK>(), s.GetWriter<TK>(), s.GetReader<TV>(), s.GetWriter<TV>());

    private static RdCall<TReq, TRes> NewCall<TReq, TRes>(ReflectionSerializers s) =>
      new RdCall<TReq, TRes>(s.GetReader<TReq>(), s.GetWriter<TReq>(), s.GetReader<TRes>(), s.GetWriter<TRes>());
  }
}
