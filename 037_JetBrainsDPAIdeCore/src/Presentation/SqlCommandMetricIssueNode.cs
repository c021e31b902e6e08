using System;
using System.Collections.Generic;
using System.Text;
using DPA.Core.Model;
using DPA.Core.Resources;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Presentation {
  /// <summary>
  /// Grid row and details of a SQL command issue with one metric; the value of the last and of the max occurrence are
  /// kept, as they may come from different sessions.
  /// </summary>
  public abstract class SqlCommandMetricIssueNode<TValue> : SqlCommandIssueNode where TValue : IComparable<TValue> {
    private TValue LastValue { get; }
    protected TValue MaxValue { get; }

    protected SqlCommandMetricIssueNode(Issue issue, string commandText, TValue lastValue, TValue maxValue) : base(issue, commandText) {
      LastValue = lastValue;
      MaxValue = maxValue;
    }

    /// <summary>The caption of the value in the details.</summary>
    protected abstract string ValueCaption { get; }

    protected abstract string Present(TValue value, bool withUnits = true);

    /// <summary>Whether the max in the grid row carries its units.</summary>
    protected virtual bool MaxWithUnits => false;

    public override string StackTraceTabName => Present(LastValue);

    public override IssueDetailsInfo GetDetailsInfo() {
      var highlightings = new List<IssueInfoHiglighting>();
      var sb = new StringBuilder();
      AppendObserved(Strings.IssueNode_Details_LastObserved, LastSessionInfo, LastValue);
      // The max block is shown only when the peak came from another session.
      if (LastSessionInfo.Id != MaxSessionInfo.Id)
        AppendObserved(Strings.IssueNode_Details_MaxObserved, MaxSessionInfo, MaxValue);
      return new IssueDetailsInfo(sb.ToString(), highlightings);

      void AppendObserved(string caption, SessionInfo session, TValue value) {
        AppendHighlighting($"{caption}: {session.StartTimestampLocal:g} {session.Name}\n", IssueInfoHighlightingId.VALUE, sb, highlightings);
        AppendHighlighting("  " + ValueCaption + ": ", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
        AppendHighlighting(Present(value), IssueInfoHighlightingId.WARNING, sb, highlightings);
        AppendHighlighting("\n", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
      }
    }

    /// <summary>
    /// The row reads "last (Max max) by Type.Method (command text on one line)".
    /// </summary>
    public override BeControl GetGridRow(IconHostBase iconHostBase) =>
      new RichTextModel(new List<RichStringModel> {
        new RichStringModel(Present(LastValue)),
        new RichStringModel(" (" + Strings.IssueNode_Max + Present(MaxValue, MaxWithUnits) + ") " + Strings.IssueNode_By + " "),
        new RichStringModel(MethodNameParts.NamespaceAndType + "." + MethodNameParts.Name),
        new RichStringModel(" (" + OneLineCommandText + ")")
      }).GetBeRichText(iconHostBase.Transform(IssueType.IconId()));

    /// <summary>
    /// Sorts by the last value; the SQL tool window compares only nodes of the same issue type.
    /// </summary>
    public override int CompareTo(GridIssueNode other) => LastValue.CompareTo(((SqlCommandMetricIssueNode<TValue>)other).LastValue);
  }
}
