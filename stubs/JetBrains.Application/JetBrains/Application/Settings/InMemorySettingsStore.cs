// Stands in for the host platform's settings store: one layer in memory, defaults from the keys' attributes.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Application.Settings.Implementation;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public class InMemorySettingsStore : ISettingsStore, IContextBoundSettingsStoreLive, ISettingsStorageMountPoint
{
  private readonly Dictionary<(Type, string), object?> myValues = new();
  private readonly JetBrains.Collections.Viewable.Signal<(Type, string)> myChanged = new();

  public ISettingsStore SettingsStore => this;

  public IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range) => this;

  public IContextBoundSettingsStore BindToContextTransient(ContextRange range) => this;

  public IContextBoundSettingsStore BindToMountPointsTransient(ImmutableContextBoundMountPoints mountPoints) => this;

  public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry)
  {
    var member = GetMember(entry);
    if (myValues.TryGetValue((typeof(TKey), member.Name), out var value)) return (TValue) value!;
    var attribute = member.GetCustomAttribute<SettingsEntryAttribute>();
    return attribute?.DefaultValue is TValue defaultValue ? defaultValue : default!;
  }

  public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value, IDictionary<string, object>? keyIndices = null)
  {
    var id = (typeof(TKey), GetMember(entry).Name);
    myValues[id] = value;
    myChanged.Fire(id);
    myIndexed.Fire(new SettingsEntry(id.Item1, id.Item2));
  }

  public void ResetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry)
  {
    var id = (typeof(TKey), GetMember(entry).Name);
    myValues.Remove(id);
    myChanged.Fire(id);
  }

  public IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry)
  {
    var id = (typeof(TKey), GetMember(entry).Name);
    var property = new Property<TValue>(id.Item2, GetValue(entry));
    myChanged.Advise(lifetime, changed =>
    {
      if (changed == id) property.Value = GetValue(entry);
    });
    // A value set on the property is written to the store.
    property.Change.Advise(lifetime, args =>
    {
      if (!Equals(args.New, GetValue(entry))) SetValue(entry, args.New);
    });
    return property;
  }

  private static MemberInfo GetMember(LambdaExpression entry) =>
    (entry.Body as MemberExpression)?.Member ?? throw new ArgumentException("Not a settings entry: " + entry);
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
