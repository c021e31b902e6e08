// Stands in for the host platform's settings store bound to a context (application, solution, file).
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace JetBrains.Application.Settings;

public interface IContextBoundSettingsStore
{
  TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry);
  void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value);

  ISettingsStore SettingsStore { get; }

  void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value, IDictionary<string, object>? keyIndices);

  void ResetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry);
}
