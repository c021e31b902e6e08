// Stands in for the host platform's settings context an options page writes to.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.UI.Options.OptionsDialog;

public class OptionsSettingsSmartContext : IContextBoundSettingsStore
{
  private readonly IContextBoundSettingsStore myStore;

  public OptionsSettingsSmartContext(IContextBoundSettingsStore store) => myStore = store;

  public IContextBoundSettingsStore StoreOptionsTransactionContext => myStore;

  public IContextBoundSettingsStore StoreUnchangedSnapshotContext => myStore;

  public ISettingsStore SettingsStore => myStore.SettingsStore;

  public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry) => myStore.GetValue(entry);

  public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value, IDictionary<string, object>? keyIndices = null) =>
    myStore.SetValue(entry, value, keyIndices);

  public void ResetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry) => myStore.ResetValue(entry);

  // Indexed entries are read and written through the bound store too, never past it.
  /// <summary>The entry's value as the page edits it, kept up to date for the lifetime.</summary>
  public IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry) =>
    ((IContextBoundSettingsStoreLive) myStore).GetValueProperty(lifetime, entry);

  public TKey GetKey<TKey>(SettingsOptimization optimization) => ((IContextBoundSettingsStoreLive) myStore).GetKey<TKey>(optimization);

  public void SetIndexedValue<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value) =>
    ((IContextBoundSettingsStoreLive) myStore).SetIndexedValue(entry, index, value);

  public SettingsSchema Schema => ((IContextBoundSettingsStoreLive) myStore).Schema;

  public object? GetIndexedValue<TIndex>(SettingsIndexedEntry entry, TIndex index) where TIndex : notnull =>
    ((IContextBoundSettingsStoreLive) myStore).GetIndexedValue(entry, index);

  /// <summary>Stores the value under the index (the key's own indices are not modelled); a null value stores none.</summary>
  public void SetIndexedValue(SettingsIndexedEntry entry, object index, IDictionary<string, object>? keyIndices, object? value) =>
    ((IContextBoundSettingsStoreLive) myStore).SetIndexedValue(entry, index, value);
}
