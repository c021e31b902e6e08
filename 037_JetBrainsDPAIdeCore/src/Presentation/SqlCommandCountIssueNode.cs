using System.Collections.Generic;
using System.Text;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Presentation {
  /// <summary>
  /// Grid row and details of a command run too many times; the value of the last and of the max occurrence are kept, as
  /// they may come from different sessions.
  /// </summary>
  public class SqlCommandCountIssueNode : SqlCommandIssueNode {
    private long LastValue { get; }
    private long MaxValue { get; }

    public SqlCommandCountIssueNode(Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> issue) :
      base(issue, issue.ConcretePayload.CommandText) {
      LastValue = issue.LastConcreteOccurrence.Payload.TotalCount;
      MaxValue = issue.MaxConcreteOccurrence.Payload.TotalCount;
    }

    public override long MaxMetric => MaxValue;

    public override string StackTraceTabName => UnitPresenter.Commands(LastValue);

    public override IssueDetailsInfo GetDetailsInfo() {
      var highlightings = new List<IssueInfoHiglighting>();
      var sb = new StringBuilder();
      AppendObserved(Strings.IssueNode_Details_LastObserved, LastSessionInfo, LastValue);
      // The max block is shown only when the peak came from another session.
      if (LastSessionInfo.Id != MaxSessionInfo.Id)
        AppendObserved(Strings.IssueNode_Details_MaxObserved, MaxSessionInfo, MaxValue);
      return new IssueDetailsInfo(sb.ToString(), highlightings);

      void AppendObserved(string caption, SessionInfo session, long value) {
        AppendHighlighting($"{caption}: {session.StartTimestampLocal:g} {session.Name}\n", IssueInfoHighlightingId.VALUE, sb, highlightings);
        AppendHighlighting("  " + Strings.IssueNode_Details_CommandsCount + ": ", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
        AppendHighlighting(UnitPresenter.Commands(value), IssueInfoHighlightingId.WARNING, sb, highlightings);
        AppendHighlighting("\n", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
      }
    }

    /// <summary>
    /// The row reads "last (Max max) by Type.Method (command text on one line)".
    /// </summary>
    public override BeControl GetGridRow(IconHostBase iconHostBase) =>
      new RichTextModel(new List<RichStringModel> {
        new RichStringModel(UnitPresenter.Commands(LastValue)),
        new RichStringModel(" (" + Strings.IssueNode_Max + UnitPresenter.Commands(MaxValue, false) + ") " + Strings.IssueNode_By + " "),
        new RichStringModel(MethodNameParts.NamespaceAndType + "." + MethodNameParts.Name),
        new RichStringModel(" (" + OneLineCommandText + ")")
      }).GetBeRichText(iconHostBase.Transform(IssueType.IconId()));

    /// <summary>
    /// Sorts by the last value; the SQL tool window compares only nodes of the same issue type.
    /// </summary>
    public override int CompareTo(GridIssueNode other) => LastValue.CompareTo(((SqlCommandCountIssueNode)other).LastValue);
  }
}
