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
  /// Grid row and details of a command returning too many records; the value of the last and of the max occurrence are kept, as
  /// they may come from different sessions.
  /// </summary>
  public class SqlRecordCountIssueNode : SqlCommandIssueNode {
    private long LastValue { get; }
    private long MaxValue { get; }

    public SqlRecordCountIssueNode(Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload> issue) :
      base(issue, issue.ConcretePayload.CommandText) {
      LastValue = issue.LastConcreteOccurrence.Payload.MaxRecordCount;
      MaxValue = issue.MaxConcreteOccurrence.Payload.MaxRecordCount;
    }

    public override long MaxMetric => MaxValue;

    public override string StackTraceTabName => UnitPresenter.Records(LastValue);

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
        AppendHighlighting("  " + Strings.IssueNode_Details_RecordsCount + ": ", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
        AppendHighlighting(UnitPresenter.Records(value), IssueInfoHighlightingId.WARNING, sb, highlightings);
        AppendHighlighting("\n", IssueInfoHighlightingId.UNKNOWN, sb, highlightings);
      }
    }

    /// <summary>
    /// The row reads "last (Max max) by Type.Method (command text on one line)".
    /// </summary>
    public override BeControl GetGridRow(IconHostBase iconHostBase) =>
      new RichTextModel(new List<RichStringModel> {
        new RichStringModel(UnitPresenter.Records(LastValue)),
        new RichStringModel(" (" + Strings.IssueNode_Max + UnitPresenter.Records(MaxValue, false) + ") " + Strings.IssueNode_By + " "),
        new RichStringModel(MethodNameParts.NamespaceAndType + "." + MethodNameParts.Name),
        new RichStringModel(" (" + OneLineCommandText + ")")
      }).GetBeRichText(iconHostBase.Transform(IssueType.IconId()));

    /// <summary>
    /// Sorts by the last value; the SQL tool window compares only nodes of the same issue type.
    /// </summary>
    public override int CompareTo(GridIssueNode other) => LastValue.CompareTo(((SqlRecordCountIssueNode)other).LastValue);
  }
}
