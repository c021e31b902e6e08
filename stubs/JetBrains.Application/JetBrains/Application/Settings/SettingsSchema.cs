// Stands in for the host platform's schema of the settings keys: finds the entry a key's field stands for.
using System;
using System.Linq.Expressions;

namespace JetBrains.Application.Settings;

public class SettingsSchema : ISettingsSchema
{
  public SettingsIndexedEntry GetIndexedEntry<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry) =>
    new(typeof(TKey), ((MemberExpression) entry.Body).Member.Name);

  public SettingsEntry GetScalarEntry<TKey, TValue>(Expression<Func<TKey, TValue>> entry) =>
    new(typeof(TKey), ((MemberExpression) entry.Body).Member.Name);
}
