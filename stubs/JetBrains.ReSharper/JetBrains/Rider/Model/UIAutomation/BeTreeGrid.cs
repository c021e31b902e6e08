// Stands in for the IDE's UI model of a tree grid: its rows, the progress it shows while its data loads, the text shown while it is empty, and the data its actions see.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Collections.Viewable;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGrid : BeControl
{
  private readonly List<BeTreeGridRow> myRows = new();

  private IBeTreeGridDataRuleProvider? myDataRules;

  public ViewableProperty<BeProgress?> Progress { get; } = new();

  public IViewableProperty<BeEmptyText?> EmptyText { get; } = new ViewableProperty<BeEmptyText?>(null);

  public TreeConfiguration? Configuration { get; set; }

  /// <summary>The rows in the order their nodes came; sorting is the frontend's.</summary>
  public IReadOnlyList<BeTreeGridRow> Rows { get { lock (myRows) return myRows.ToList(); } }

  public void SetRows(IReadOnlyList<BeTreeGridRow> rows)
  {
    lock (myRows)
    {
      myRows.Clear();
      myRows.AddRange(rows);
    }
  }

  public void RegisterDataRulesProvider(Lifetime lifetime, BeControlsDataRuleProvider rootProvider, IBeTreeGridDataRuleProvider dataRules) =>
    myDataRules = dataRules;

  /// <summary>
  /// The data an action on the grid sees: what its rules give for the selected rows.
  /// </summary>
  public IDataContext GetDataContext(DictionaryDataContext context)
  {
    if (myDataRules != null)
      foreach (var rule in myDataRules.GetDataRules(Rows.Where(row => row.Properties.Selected.Value).Select(row => row.Node)))
        rule.AddTo(context);
    return context;
  }
}
