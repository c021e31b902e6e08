/*
 * Feeds the metric node with a command's total run count. The last and the max occurrence each
 * give their TotalCount, which is shown through the command-count presenter.
 */
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;

namespace JetBrains.DPA.Ide.Core.Presentation {
  /// <summary>
  /// Grid row and details of a command run too many times.
  /// </summary>
  public class SqlCommandCountIssueNode : SqlCommandMetricIssueNode<long> {
    /// <summary>
    /// The two values come from separate occurrences, which may belong to different sessions.
    /// </summary>
    public SqlCommandCountIssueNode(Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> issue) :
      base(issue, issue.ConcretePayload.CommandText, issue.LastConcreteOccurrence.Payload.TotalCount, issue.MaxConcreteOccurrence.Payload.TotalCount) {
    }

    /// <summary>
    /// The count itself is MaxMetric, with no conversion.
    /// </summary>
    public override long MaxMetric => MaxValue;

    protected override string ValueCaption => Strings.IssueNode_Details_CommandsCount;

    protected override string Present(long value, bool withUnits = true) => UnitPresenter.Commands(value, withUnits);
  }
}
