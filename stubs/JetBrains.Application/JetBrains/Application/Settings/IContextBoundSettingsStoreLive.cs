// Stands in for the host platform's bound settings store whose values can be watched.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using JetBrains.Application.Settings.ContextBoundSettings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public interface IContextBoundSettingsStoreLive : IContextBoundSettingsStore
{
  /// <summary>
  /// A property holding the entry's value, kept up to date for the lifetime.
  /// </summary>
  IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry);

  IProperty<TValue> GetValueProperty2<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry, ApartmentForNotifications apartment) =>
    GetValueProperty(lifetime, entry);

  SettingsSchema Schema => SettingsStore.Schema;

  /// <summary>
  /// Fires with the entries each change touched.
  /// </summary>
  JetBrains.Collections.Viewable.Signal<SettingsStoreChangeArgs> Changed { get; }

  void SetIndexedValue<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value);

  IDictionary<object, object> EnumIndexedValues(SettingsIndexedEntry entry);

  /// <summary>Stores the value under the index; a null value stores none.</summary>
  void SetIndexedValue(SettingsIndexedEntry entry, object index, object? value);

  /// <summary>The value stored under the index, null where none is.</summary>
  object? GetIndexedValue<TIndex>(SettingsIndexedEntry entry, TIndex index) where TIndex : notnull =>
    EnumIndexedValues(entry).TryGetValue(index, out var value) ? value : null;

  TKey GetKey<TKey>(SettingsOptimization optimization);
}
