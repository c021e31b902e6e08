/*
 * Abstract base for issue nodes shown as grid rows: subclasses build their row control, define
 * their own ordering, and can use AppendHighlighting to record highlighted spans of detail text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DPA.Core;
using DPA.Core.Actions;
using DPA.Core.Model;
using JetBrains.IDE.UI;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public abstract class GridIssueNode : IssueNode, IComparable<GridIssueNode>
  {
    protected GridIssueNode(Issue issue)
      : base(issue)
    {
    }

    public abstract BeControl GetGridRow(IconHostBase iconHostBase);

    protected void AppendHighlighting(string text, IssueInfoHighlightingId highlightingId,
      StringBuilder sb, List<IssueInfoHiglighting> highlightings)
    {
      // Offsets are taken around the append, so appending "abc" to a 10-character builder records
      // the range 10 to 13, the end being the length after the append.
      var startOffset = sb.Length;
      sb.Append(text);
      highlightings.Add(new IssueInfoHiglighting(highlightingId, startOffset, sb.Length));
    }

    public abstract int CompareTo(GridIssueNode other);
  }
}
