// Stands in for the IDE's making of a tree grid from a live list: one row per item, built when the item comes and dropped when it goes.
using System;
using System.Collections.Generic;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeTreeGridEx
{
  public static BeTreeGrid GetBeList<T>(this IListEvents<T> items, Lifetime lifetime, Func<Lifetime, T, BeTreeGridRow, List<BeControl>> getCells,
    TreeConfiguration configuration)
  {
    var grid = new BeTreeGrid();
    var rows = new List<(BeTreeGridRow Row, LifetimeDefinition Lifetime)>();
    items.AddRemove.Advise(lifetime, args =>
    {
      if (args.IsAdding)
      {
        var row = new BeTreeGridRow(args.Value!);
        var rowLifetime = lifetime.CreateNested();
        row.Cells = getCells(rowLifetime.Lifetime, args.Value, row);
        rows.Add((row, rowLifetime));
        grid.AddRow(row);
        return;
      }
      var index = rows.FindIndex(r => Equals(r.Row.Node, args.Value));
      if (index < 0) return;
      grid.RemoveRow(rows[index].Row);
      rows[index].Lifetime.Terminate();
      rows.RemoveAt(index);
    });
    return grid;
  }
}
