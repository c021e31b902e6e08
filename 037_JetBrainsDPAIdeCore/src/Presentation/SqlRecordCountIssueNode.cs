/*
 * Feeds the metric node with the most records a command returned. The last and the max occurrence
 * each give their MaxRecordCount, which is presented as a record count.
 */
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;

namespace JetBrains.DPA.Ide.Core.Presentation {
  /// <summary>
  /// Grid row and details of a command returning too many records.
  /// </summary>
  public class SqlRecordCountIssueNode : SqlCommandMetricIssueNode<long> {
    public SqlRecordCountIssueNode(Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload> issue) :
      base(issue, issue.ConcretePayload.CommandText, issue.LastConcreteOccurrence.Payload.MaxRecordCount, issue.MaxConcreteOccurrence.Payload.MaxRecordCount) {
    }

    /// <summary>
    /// The record count is MaxMetric as it stands; the grid row shows the max without units, the
    /// base default.
    /// </summary>
    public override long MaxMetric => MaxValue;

    protected override string ValueCaption => Strings.IssueNode_Details_RecordsCount;

    protected override string Present(long value, bool withUnits = true) => UnitPresenter.Records(value, withUnits);
  }
}
