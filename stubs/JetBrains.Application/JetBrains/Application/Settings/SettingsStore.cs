// Stands in for the host platform's settings store: values kept in memory (or also in a file), keyed by settings key and entry; an entry never set reads as its [SettingsEntry] default.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Application.Settings.Implementation;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

[ShellComponent]
public class SettingsStore : ISettingsStore, IContextBoundSettingsStoreLive
{
  private readonly ConcurrentDictionary<string, object> myValues = new();
  private readonly JetBrains.Collections.Viewable.Signal<string> myChanged = new();

  /// <summary>
  /// Each binding returns this same store and ignores the context or mount points, so all contexts
  /// share one set of values; the platform's store instead gives a store bound to the given
  /// context's layers.
  /// </summary>
  public IContextBoundSettingsStore BindToContextTransient(ContextRange context) => this;
  public IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange context) => this;
  public IContextBoundSettingsStore BindToMountPointsTransient(ImmutableContextBoundMountPoints mountPoints) => this;

  ISettingsStore IContextBoundSettingsStore.SettingsStore => this;

  public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry)
  {
    var member = ((MemberExpression) entry.Body).Member;
    if (myValues.TryGetValue(typeof(TKey).FullName + "." + member.Name, out var value)) return (TValue) value;
    var defaultValue = member.GetCustomAttribute<SettingsEntryAttribute>()?.DefaultValue;
    return defaultValue is TValue typed ? typed : default;
  }

  public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value) => SetValue(entry, value, null);

  /// <summary>
  /// The key indices are ignored in this stub, so an entry of an indexed key holds one value
  /// whatever its indices; the platform uses them to pick which instance of the key is set.
  /// </summary>
  public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value, IDictionary<string, object>? keyIndices)
  {
    var id = typeof(TKey).FullName + "." + ((MemberExpression) entry.Body).Member.Name;
    myValues[id] = value!;
    myChanged.Fire(id);
    myIndexed.Fire(new SettingsEntry(typeof(TKey), ((MemberExpression) entry.Body).Member.Name));
  }

  public void ResetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry)
  {
    var id = typeof(TKey).FullName + "." + ((MemberExpression) entry.Body).Member.Name;
    myValues.TryRemove(id, out _);
    myChanged.Fire(id);
  }

  /// <summary>
  /// Keeps the values in a file, as the IDE keeps a solution's settings in its folder: the values the file holds are read
  /// now, and after each change until the lifetime ends all values are written to it again (with their types, as text).
  /// </summary>
  public void KeepInFile(Lifetime lifetime, string path)
  {
    object Read(string type, string text) => TypeDescriptor.GetConverter(Type.GetType(type, true)!).ConvertFromInvariantString(text)!;
    if (File.Exists(path))
      foreach (var saved in System.Text.Json.JsonSerializer.Deserialize<List<SavedValue>>(File.ReadAllText(path))!)
        if (saved.KeyType == null) myValues[saved.Entry] = Read(saved.ValueType, saved.Value);
        else myIndexed.Set(new SettingsIndexedEntry(Type.GetType(saved.KeyType, true)!, saved.Entry), Read(saved.IndexType!, saved.Index!), Read(saved.ValueType, saved.Value));
    SavedValue Saved(string? keyType, string entry, object? index, object value) => new(keyType, entry, index?.GetType().AssemblyQualifiedName,
      index == null ? null : TypeDescriptor.GetConverter(index).ConvertToInvariantString(index), value.GetType().AssemblyQualifiedName!, TypeDescriptor.GetConverter(value).ConvertToInvariantString(value)!);
    void Write()
    {
      lock (myValues)
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(myValues.Select(pair => Saved(null, pair.Key, null, pair.Value))
          .Concat(myIndexed.All().Select(saved => Saved(saved.Entry.KeyType.AssemblyQualifiedName, saved.Entry.Name, saved.Index, saved.Value))).ToList(),
          new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
    }
    myChanged.Advise(lifetime, _ => Write());
    myIndexed.Changed.Advise(lifetime, _ => Write());
  }

  /// <summary>One value as the settings file holds it; a plain entry has no key type and no index.</summary>
  private sealed record SavedValue(string? KeyType, string Entry, string? IndexType, string? Index, string ValueType, string Value);

  public IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry)
  {
    var id = typeof(TKey).FullName + "." + ((MemberExpression) entry.Body).Member.Name;
    var property = new Property<TValue>(id, GetValue(entry));
    myChanged.Advise(lifetime, changed =>
    {
      if (changed == id && !Equals(property.Value, GetValue(entry))) property.Value = GetValue(entry);
    });
    // Live: a value set on the property is stored.
    property.Change.Advise(lifetime, args =>
    {
      if (!Equals(args.New, GetValue(entry))) SetValue(entry, args.New);
    });
    return property;
  }
  private readonly IndexedSettingsValues myIndexed = new();

  public JetBrains.Collections.Viewable.Signal<ContextBoundSettings.SettingsStoreChangeArgs> Changed => myIndexed.Changed;

  public void SetIndexedValue<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value) =>
    myIndexed.Set(entry, index, value);

  public IDictionary<object, object> EnumIndexedValues(SettingsIndexedEntry entry) => myIndexed.Enum(entry);

  public void SetIndexedValue(SettingsIndexedEntry entry, object index, object? value) => myIndexed.Set(entry, index, value);

  public TKey GetKey<TKey>(SettingsOptimization optimization) => myIndexed.GetKey<TKey>(field =>
  {
    var parameter = Expression.Parameter(typeof(TKey));
    var lambda = Expression.Lambda(Expression.Field(parameter, field), parameter);
    return GetType().GetMethod(nameof(GetValue))!.MakeGenericMethod(typeof(TKey), field.FieldType).Invoke(this, new object[] { lambda });
  });
}
