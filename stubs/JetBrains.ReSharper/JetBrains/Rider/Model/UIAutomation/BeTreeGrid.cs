// Stands in for the IDE's UI model of a tree grid: its rows, the text shown while it is empty, and the data its actions see.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Collections.Viewable;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGrid : BeControl
{
  private IBeTreeGridDataRuleProvider? myDataRules;

  public ViewableProperty<BeProgress?> Progress { get; } = new();

  public IViewableProperty<BeEmptyText?> EmptyText { get; } = new ViewableProperty<BeEmptyText?>(null);

  public TreeConfiguration? Configuration { get; set; }

  public IReadOnlyList<BeTreeGridRow> Rows { get; private set; } = new List<BeTreeGridRow>();

  public void SetRows(IReadOnlyList<BeTreeGridRow> rows) => Rows = rows;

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
