// Stands in for the profiler libraries' binding of a settings entry to a data pipe: the pipe reads the entry and writes changes back.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.DataStructures.Settings;

public static class SettingsDataPipeEx
{
  public static IDataController<TValue> GetValueController<TKey, TValue>(this IContextBoundSettingsStore store,
    Lifetime lifetime, Expression<Func<TKey, TValue>> entry)
  {
    var controller = new DataController<TValue>(store.GetValue(entry));
    controller.Subscribe(lifetime, value => store.SetValue(entry, value));
    return controller;
  }
}
