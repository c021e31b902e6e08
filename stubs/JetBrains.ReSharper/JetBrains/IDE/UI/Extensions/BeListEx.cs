// Stands in for the IDE's tree grid over a list: one row per item, in the list's order, made while the item is in the list.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeListEx
{
  public static BeTreeGrid GetBeList<T>(this ListEvents<T> list, Lifetime lifetime,
    Func<Lifetime, T, BeTreeNodeProperties, List<BeControl>> createRow, TreeConfiguration configuration, string id = null) where T : class
  {
    var grid = new BeTreeGrid { Configuration = configuration };
    if (id != null) grid.ControlId.Value = id;
    var rows = new Dictionary<T, (LifetimeDefinition Definition, BeTreeGridRow Row)>(ReferenceEqualityComparer.Instance);

    void Sync()
    {
      var items = list.ToArray();
      foreach (var gone in rows.Keys.Except(items, ReferenceEqualityComparer.Instance).Cast<T>().ToList())
      {
        rows[gone].Definition.Terminate();
        rows.Remove(gone);
      }
      foreach (var item in items.Where(item => !rows.ContainsKey(item)))
      {
        var definition = new LifetimeDefinition(lifetime);
        var properties = new BeTreeNodeProperties();
        rows[item] = (definition, new BeTreeGridRow(item, properties, createRow(definition.Lifetime, item, properties)));
      }
      grid.SetRows(items.Select(item => rows[item].Row).ToList());
    }

    list.AddRemove.Advise(lifetime, _ => Sync());
    Sync();
    return grid;
  }
}
