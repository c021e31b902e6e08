/*
 * Pairs an issue type and runtime stack trace with typed issue and occurrence payloads, exposing a
 * single long Metric taken from the occurrence payload.
 */
using JetBrains.Annotations;

namespace DPA.Core.Model.Session
{
  public abstract class Suspicion
  {
    public IssueType IssueType { get; }
    public RuntimeStackTrace RuntimeStackTrace { get; }
    public abstract long Metric { get; }

    protected Suspicion(IssueType issueType, RuntimeStackTrace runtimeStackTrace)
    {
      IssueType = issueType;
      RuntimeStackTrace = runtimeStackTrace;
    }
  }


  /// <summary>
  /// TIssuePayload has no constraint here, unlike in SessionIssue.
  /// </summary>
  public class Suspicion<TIssuePayload, TOccurrencePayload> : Suspicion where TOccurrencePayload : IOccurrencePayload
  {
    public TIssuePayload IssuePayload { get; }
    public TOccurrencePayload OccurrencePayload { get; }

    public Suspicion(
      IssueType issueType,
      RuntimeStackTrace runtimeStackTrace,
      TIssuePayload issuePayload,
      TOccurrencePayload occurrencePayload)
      : base(issueType, runtimeStackTrace)
    {
      IssuePayload = issuePayload;
      OccurrencePayload = occurrencePayload;
    }

    /// <summary>
    /// Delegates to the occurrence payload, so a DurationOccurrencePayload gives its MaxDuration
    /// ticks and an AllocationOccurrencePayload its TotalAmount.
    /// </summary>
    public override long Metric => OccurrencePayload.Metric;
  }
}
