// Stands in for the protocol framework's reflection serializers: reads and writes any value by its fields, with models, arrays, lists and nullables handled apart.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Serialization;

namespace JetBrains.Rd.Reflection
{
  /// <summary>
  /// Wire form: primitives as themselves (integers and enums as int64); a reference value starts with a not-null flag;
  /// a value of a class that is not sealed then names its runtime type; a model travels as its RdId; anything else
  /// as its instance fields in declaration order, base class first.
  /// </summary>
  public class ReflectionSerializers : Serializers
  {
    private readonly ConcurrentDictionary<Type, SerializerPair> myPairs = new ConcurrentDictionary<Type, SerializerPair>();
    private readonly ConcurrentDictionary<Type, SerializerPair> myInstancePairs = new ConcurrentDictionary<Type, SerializerPair>();

    internal ReflectionRdActivator Activator { get; set; }

    /// <summary>With <paramref name="instance"/> set, the pair is for values of exactly this type, with no runtime type named.</summary>
    public SerializerPair GetOrRegisterSerializerPair(Type type, bool instance)
    {
      var pairs = instance ? myInstancePairs : myPairs;
      return pairs.TryGetValue(type, out var pair) ? pair : pairs.GetOrAdd(type, Create(type, instance));
    }

    private SerializerPair Get(Type type) => GetOrRegisterSerializerPair(type, false);

    public CtxReadDelegate<T> GetReader<T>()
    {
      var pair = Get(typeof(T));
      return (ctx, reader) => (T)pair.Reader(ctx, reader);
    }

    public CtxWriteDelegate<T> GetWriter<T>()
    {
      var pair = Get(typeof(T));
      return (ctx, writer, value) => pair.Writer(ctx, writer, value);
    }

    private SerializerPair Create(Type type, bool instance)
    {
      if (type == typeof(string)) return new SerializerPair((c, r) => r.ReadString(), (c, w, v) => w.Write((string)v));
      if (type == typeof(bool)) return new SerializerPair((c, r) => r.ReadBool(), (c, w, v) => w.Write((bool)v));
      if (type == typeof(float)) return new SerializerPair((c, r) => r.ReadFloat(), (c, w, v) => w.Write((float)v));
      if (type == typeof(double)) return new SerializerPair((c, r) => r.ReadDouble(), (c, w, v) => w.Write((double)v));
      if (type == typeof(Unit)) return new SerializerPair((c, r) => Unit.Instance, (c, w, v) => { });
      if (type == typeof(ulong)) return new SerializerPair((c, r) => unchecked((ulong)r.ReadLong()), (c, w, v) => w.Write(unchecked((long)(ulong)v)));
      if (type.IsEnum || type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr))
        return new SerializerPair(
          (c, r) => type.IsEnum ? Enum.ToObject(type, r.ReadLong()) : Convert.ChangeType(r.ReadLong(), type),
          (c, w, v) => w.Write(Convert.ToInt64(v)));

      var nullable = Nullable.GetUnderlyingType(type);
      if (nullable != null)
      {
        var inner = Get(nullable);
        return new SerializerPair((c, r) => r.ReadBool() ? inner.Reader(c, r) : null, (c, w, v) =>
        {
          w.Write(v != null);
          if (v != null) inner.Writer(c, w, v);
        });
      }

      var elementType = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
      if (elementType != null)
      {
        var element = Get(elementType);
        return new SerializerPair((c, r) =>
        {
          var count = r.ReadInt();
          if (count < 0) return null;
          var items = Array.CreateInstance(elementType, count);
          for (var i = 0; i < count; i++) items.SetValue(element.Reader(c, r), i);
          return type.IsArray ? items : CreateList(type, items);
        }, (c, w, v) =>
        {
          if (v == null)
          {
            w.Write(-1);
            return;
          }
          var items = (IList)v;
          w.Write(items.Count);
          foreach (var item in items) element.Writer(c, w, item);
        });
      }

      if (typeof(IRdBindable).IsAssignableFrom(type))
        return new SerializerPair((c, r) =>
        {
          if (!r.ReadBool()) return null;
          var id = RdId.Read(r);
          var model = (IRdBindable)Activator.Activate(Type.GetType(r.ReadString(), true));
          model.Identify(null, id);
          ModelFields(model.GetType()).Reader(c, r, model);
          return model;
        }, (c, w, v) =>
        {
          w.Write(v != null);
          if (v == null) return;
          ((IRdBindable)v).RdId.Write(w);
          w.Write(v.GetType().AssemblyQualifiedName);
          ModelFields(v.GetType()).Writer(c, w, v);
        });

      if (type.IsValueType) return Fields(type);
      if (type.IsSealed || instance)
      {
        var fields = Fields(type);
        return new SerializerPair((c, r) => r.ReadBool() ? fields.Reader(c, r) : null, (c, w, v) =>
        {
          w.Write(v != null);
          if (v != null) fields.Writer(c, w, v);
        });
      }
      return new SerializerPair((c, r) =>
      {
        if (!r.ReadBool()) return null;
        return GetOrRegisterSerializerPair(Type.GetType(r.ReadString(), true), true).Reader(c, r);
      }, (c, w, v) =>
      {
        w.Write(v != null);
        if (v == null) return;
        w.Write(v.GetType().AssemblyQualifiedName);
        GetOrRegisterSerializerPair(v.GetType(), true).Writer(c, w, v);
      });
    }

    private static object CreateList(Type listType, Array items)
    {
      var list = (IList)System.Activator.CreateInstance(listType);
      foreach (var item in items) list.Add(item);
      return list;
    }

    private SerializerPair Fields(Type type)
    {
      var fields = FieldsOf(type, typeof(object));
      return new SerializerPair((c, r) =>
      {
#if NETFRAMEWORK
        var value = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
#else
        var value = RuntimeHelpers.GetUninitializedObject(type);
#endif
        foreach (var field in fields) field.SetValue(value, Get(field.FieldType).Reader(c, r));
        return value;
      }, (c, w, v) =>
      {
        foreach (var field in fields) Get(field.FieldType).Writer(c, w, field.GetValue(v));
      });
    }

    /// <summary>A model's plain values: its own fields, less its reactive members and those of the framework's base classes.</summary>
    private (Action<SerializationCtx, UnsafeReader, object> Reader, CtxWriteDelegate<object> Writer) ModelFields(Type type)
    {
      var fields = FieldsOf(type, typeof(IRdBindable)).Where(f => f.DeclaringType.Assembly != typeof(IRdBindable).Assembly).ToList();
      var properties = FieldsOf(type, typeof(object)).Where(f => typeof(IRdInlineValue).IsAssignableFrom(f.FieldType)).ToList();
      return ((c, r, model) =>
      {
        foreach (var field in fields) field.SetValue(model, Get(field.FieldType).Reader(c, r));
        foreach (var field in properties) ((IRdInlineValue)field.GetValue(model)).ReadValue(c, r);
      }, (c, w, v) =>
      {
        foreach (var field in fields) Get(field.FieldType).Writer(c, w, field.GetValue(v));
        foreach (var field in properties) ((IRdInlineValue)field.GetValue(v)).WriteValue(c, w);
      });
    }

    private static List<FieldInfo> FieldsOf(Type type, Type skipped)
    {
      var fields = new List<FieldInfo>();
      for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType) && (skipped == typeof(object) || !skipped.IsAssignableFrom(f.FieldType))).OrderBy(f => f.MetadataToken));
      return fields;
    }
  }
}
