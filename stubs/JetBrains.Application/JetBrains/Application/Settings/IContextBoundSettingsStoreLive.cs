// Stands in for the host platform's bound settings store whose values can be watched.
using System;
using System.Linq.Expressions;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings;

public interface IContextBoundSettingsStoreLive : IContextBoundSettingsStore
{
  /// <summary>
  /// A property holding the entry's value, kept up to date for the lifetime.
  /// </summary>
  IProperty<TValue> GetValueProperty<TKey, TValue>(Lifetime lifetime, Expression<Func<TKey, TValue>> entry);
}
