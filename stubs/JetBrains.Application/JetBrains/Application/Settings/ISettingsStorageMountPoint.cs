// Stands in for the host platform's settings layer that a default-settings component writes into.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace JetBrains.Application.Settings;

public interface ISettingsStorageMountPoint
{
  void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value, IDictionary<string, object>? keyIndices = null);

  void SetIndexedValue<TKey, TIndex, TValue>(Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> entry, TIndex index, TValue value);
}
