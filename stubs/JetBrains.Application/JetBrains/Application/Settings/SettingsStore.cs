// Stands in for the host platform's settings store: values kept in memory, keyed by settings key and entry; an entry never set reads as its [SettingsEntry] default.
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Application.Settings.Implementation;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

[ShellComponent]
public class SettingsStore : ISettingsStore, IContextBoundSettingsStore
{
  private readonly ConcurrentDictionary<string, object> myValues = new();

  public IContextBoundSettingsStore BindToContextTransient(ContextRange context) => this;
  public IContextBoundSettingsStore BindToContextLive(Lifetime lifetime, ContextRange context) => this;
  public IContextBoundSettingsStore BindToMountPointsTransient(ImmutableContextBoundMountPoints mountPoints) => this;

  public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry)
  {
    var member = ((MemberExpression) entry.Body).Member;
    if (myValues.TryGetValue(typeof(TKey).FullName + "." + member.Name, out var value)) return (TValue) value;
    var defaultValue = member.GetCustomAttribute<SettingsEntryAttribute>()?.DefaultValue;
    return defaultValue is TValue typed ? typed : default;
  }

  public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value) =>
    myValues[typeof(TKey).FullName + "." + ((MemberExpression) entry.Body).Member.Name] = value;
}
