/*
 * Feeds the metric node with a command's execution time. The last and the max occurrence each give
 * their MaxDuration, which is presented as a duration.
 */
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;

namespace JetBrains.DPA.Ide.Core.Presentation {
  /// <summary>
  /// Grid row and details of a command running too long.
  /// </summary>
  public class SqlCommandDurationIssueNode : SqlCommandMetricIssueNode<System.TimeSpan> {
    public SqlCommandDurationIssueNode(Issue<SqlCommandTextIssuePayload, DurationOccurrencePayload> issue) :
      base(issue, issue.ConcretePayload.CommandText, issue.LastConcreteOccurrence.Payload.MaxDuration, issue.MaxConcreteOccurrence.Payload.MaxDuration) {
    }

    /// <summary>
    /// The TimeSpan becomes a long through its ticks; for example, a max of 1.5 seconds gives
    /// 15,000,000.
    /// </summary>
    public override long MaxMetric => MaxValue.Ticks;

    protected override string ValueCaption => Strings.IssueNode_Details_MaxExecutionTime;

    protected override string Present(System.TimeSpan value, bool withUnits = true) => UnitPresenter.Duration(value, withUnits);

    /// <summary>
    /// Unlike the count nodes, this grid row's max keeps its units.
    /// </summary>
    protected override bool MaxWithUnits => true;
  }
}
