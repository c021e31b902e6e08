// Stands in for the host platform's settings store: one layer in memory, defaults from the keys' attributes.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public class InMemorySettingsStore : ISettingsStore, IContextBoundSettingsStoreLive
{
  private readonly Dictionary<(Type, string), object?> myValues = new();
  private readonly Signal<(Type, string)> myChanged = new();

  public ISettingsStore SettingsStore => this;

  public IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range) => this;

  public IContextBoundSettingsStore BindToContextTransient(ContextRange range) => this;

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
    return property;
  }

  private static MemberInfo GetMember(LambdaExpression entry) =>
    (entry.Body as MemberExpression)?.Member ?? throw new ArgumentException("Not a settings entry: " + entry);
}
