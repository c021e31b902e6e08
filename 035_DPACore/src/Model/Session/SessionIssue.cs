/*
 * Models an issue tied to a session: the abstract base holds session id, issue id, type and stack
 * trace and exposes occurrences untyped, while the generic subclass stores the issue payload and
 * typed last, max and last-over-threshold occurrences. ToIssue turns it into an Issue that carries
 * no session id, and GetIssueWithOccurrenceReset starts a fresh window from the latest occurrence.
 */
using DPA.Core.Model.Id;

namespace DPA.Core.Model.Session
{
  public abstract class SessionIssue
  {
    public SessionId SessionId { get; }
    public IssueId IssueId { get; }
    public IssueType Type { get; }
    public StackTrace StackTrace { get; }

    public abstract Occurrence LastOccurrence { get; }
    public abstract Occurrence MaxOccurrence { get; }
    public abstract Occurrence LastOccurrenceOverThreshold { get; }

    protected SessionIssue(
      SessionId sessionId,
      IssueId issueId,
      IssueType type,
      StackTrace stackTrace)
    {
      SessionId = sessionId;
      IssueId = issueId;
      Type = type;
      StackTrace = stackTrace;
    }

    public abstract Issue ToIssue();
    public abstract SessionIssue GetIssueWithOccurrenceReset();
  }

  public class SessionIssue<TIssuePayload, TOccurrencePayload>
    : SessionIssue where TOccurrencePayload : IOccurrencePayload
                   where TIssuePayload : IIssuePayload<TIssuePayload>
  {
    public TIssuePayload Payload { get; }

    /// <summary>
    /// These overrides let code holding the base type read the typed occurrences as plain
    /// Occurrence values.
    /// </summary>
    public override Occurrence LastOccurrence => LastConcreteOccurrence;
    public override Occurrence MaxOccurrence => MaxConcreteOccurrence;
    public override Occurrence LastOccurrenceOverThreshold => LastConcreteOccurrenceOverThreshold;

    public Occurrence<TOccurrencePayload> LastConcreteOccurrence { get; }
    public Occurrence<TOccurrencePayload> MaxConcreteOccurrence { get; }
    public Occurrence<TOccurrencePayload> LastConcreteOccurrenceOverThreshold { get; }

    public SessionIssue(
      SessionId sessionId,
      IssueId issueId,
      IssueType type,
      StackTrace stackTrace,
      TIssuePayload payload,
      Occurrence<TOccurrencePayload> lastOccurrence,
      Occurrence<TOccurrencePayload> maxOccurrence,
      Occurrence<TOccurrencePayload> lastOccurrenceOverThreshold)
      : base(sessionId, issueId, type, stackTrace)
    {
      LastConcreteOccurrence = lastOccurrence;
      MaxConcreteOccurrence = maxOccurrence;
      LastConcreteOccurrenceOverThreshold = lastOccurrenceOverThreshold;
      Payload = payload;
    }

    /// <summary>
    /// Argument order differs from this class's constructor: Issue takes the stack trace last and
    /// no SessionId.
    /// </summary>
    public override Issue ToIssue()
    {
      return new Issue<TIssuePayload, TOccurrencePayload>(
        IssueId,
        Type,
        Payload,
        LastConcreteOccurrence,
        MaxConcreteOccurrence,
        LastConcreteOccurrenceOverThreshold,
        StackTrace);
    }

    /// <summary>
    /// Keeps only the last occurrence and copies it into the max and over-threshold slots; e.g.
    /// last at metric 5 and max at 20 become a new issue whose max is 5. The current instance is
    /// left unchanged.
    /// </summary>
    public override SessionIssue GetIssueWithOccurrenceReset()
    {
      return new SessionIssue<TIssuePayload, TOccurrencePayload>(
        SessionId,
        IssueId,
        Type,
        StackTrace,
        Payload,
        LastConcreteOccurrence,
        LastConcreteOccurrence,
        LastConcreteOccurrence);
    }
  }
}
