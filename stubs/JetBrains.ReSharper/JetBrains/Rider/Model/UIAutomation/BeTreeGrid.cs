// Stands in for the IDE's protocol model of a tree grid control: its rows of cells, and the progress it shows while its data loads.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGrid : BeControl
{
  private readonly List<BeTreeGridRow> myRows = new();

  public ViewableProperty<BeProgress?> Progress { get; } = new();

  /// <summary>The rows in the order their nodes came; sorting is the frontend's.</summary>
  public IReadOnlyList<BeTreeGridRow> Rows { get { lock (myRows) return myRows.ToList(); } }

  public void AddRow(BeTreeGridRow row) { lock (myRows) myRows.Add(row); }

  public void RemoveRow(BeTreeGridRow row) { lock (myRows) myRows.Remove(row); }
}
