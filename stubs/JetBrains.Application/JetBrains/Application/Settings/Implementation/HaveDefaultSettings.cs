// Stands in for the host platform's base of the components that write a settings key's default values into a layer.
using System;
using System.Linq.Expressions;
using JetBrains.Util;

namespace JetBrains.Application.Settings.Implementation;

public abstract class HaveDefaultSettings<TKey>
{
  protected HaveDefaultSettings(ISettingsSchema settingsSchema, ILogger logger)
  {
  }

  public abstract void InitDefaultSettings(ISettingsStorageMountPoint mountPoint);

  public abstract string Name { get; }

  protected void SetValue<TEntryKey, TValue>(ISettingsStorageMountPoint mountPoint, Expression<Func<TEntryKey, TValue>> entry, TValue value) =>
    mountPoint.SetValue(entry, value);

  protected void SetIndexedValue<TEntryKey, TIndex, TValue>(ISettingsStorageMountPoint mountPoint,
    Expression<Func<TEntryKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value) =>
    mountPoint.SetIndexedValue(entry, index, value);
}
