// Stands in for the host platform's storage of indexed settings entries and of whole keys, shared by the settings stores here.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Application.Settings.ContextBoundSettings;
using JetBrains.Collections.Viewable;

namespace JetBrains.Application.Settings.Implementation;

public class IndexedSettingsValues
{
  private readonly Dictionary<SettingsEntry, Dictionary<object, object>> myValues = new();

  public Signal<SettingsStoreChangeArgs> Changed { get; } = new();

  public void Fire(SettingsEntry entry) => Changed.Fire(new SettingsStoreChangeArgs(new[] { entry }));

  public void Set<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value)
  {
    var id = new SettingsIndexedEntry(typeof(TKey), ((MemberExpression) entry.Body).Member.Name);
    lock (myValues)
    {
      if (!myValues.TryGetValue(id, out var values)) myValues[id] = values = new Dictionary<object, object>();
      values[index!] = value!;
    }
    Fire(id);
  }

  /// <summary>Stores the value under the index; a null value stores none.</summary>
  public void Set(SettingsIndexedEntry id, object index, object? value)
  {
    lock (myValues)
    {
      if (!myValues.TryGetValue(id, out var values)) myValues[id] = values = new Dictionary<object, object>();
      if (value == null) values.Remove(index);
      else values[index] = value;
    }
    Fire(id);
  }

  public IDictionary<object, object> Enum(SettingsIndexedEntry entry)
  {
    lock (myValues)
      return myValues.TryGetValue(entry, out var values) ? new Dictionary<object, object>(values) : new Dictionary<object, object>();
  }

  /// <summary>Every stored value with its entry and index.</summary>
  public List<(SettingsEntry Entry, object Index, object Value)> All()
  {
    var all = new List<(SettingsEntry, object, object)>();
    lock (myValues)
      foreach (var (entry, values) in myValues)
        foreach (var (index, value) in values)
          all.Add((entry, index, value));
    return all;
  }

  // A key object whose plain fields hold the stored values and whose indexed fields read the stored indexed values.
  public TKey GetKey<TKey>(Func<FieldInfo, object?> getValue)
  {
    var key = Activator.CreateInstance<TKey>();
    foreach (var field in typeof(TKey).GetFields(BindingFlags.Public | BindingFlags.Instance))
    {
      if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(IIndexedEntry<,>))
      {
        var values = Enum(new SettingsIndexedEntry(typeof(TKey), field.Name));
        var type = typeof(IndexedEntry<,>).MakeGenericType(field.FieldType.GetGenericArguments());
        field.SetValue(key, Activator.CreateInstance(type, values));
      }
      else
        field.SetValue(key, getValue(field));
    }
    return key;
  }

  private sealed class IndexedEntry<TIndex, TValue> : IIndexedEntry<TIndex, TValue>
  {
    private readonly IDictionary<object, object> myValues;

    public IndexedEntry(IDictionary<object, object> values) => myValues = values;

    public TValue Get(TIndex key, TValue defaultValue) => myValues.TryGetValue(key!, out var value) ? (TValue) value : defaultValue;
  }
}
