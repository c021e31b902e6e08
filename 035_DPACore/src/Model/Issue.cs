/*
 * Models a detected issue as an immutable object identified by its IssueId. The abstract base
 * exposes the payload and three occurrences untyped, and the generic subclass stores them strongly
 * typed. Updates never mutate: GetUpdated builds a new instance that keeps the id, type and
 * payload but replaces the occurrences and stack trace. Equals and GetHashCode use only IssueId,
 * while IdComparer also requires the same runtime type. ToSessionIssue copies the stored state
 * into a session-scoped issue for the given session.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;

namespace DPA.Core.Model
{
  public abstract class Issue : IEquatable<Issue>
  {
    public IssueId IssueId { get; }

    public IssueType Type { get; }

    public StackTrace StackTrace { get; }

    public abstract IIssuePayload Payload { get; }

    public abstract Occurrence LastOccurrence { get; }

    public abstract Occurrence MaxOccurrence { get; }

    public abstract Occurrence LastOccurrenceOverThreshold { get; }

    protected Issue(IssueId issueId, IssueType type, StackTrace stacktrace)
    {
      IssueId = issueId;
      Type = type;
      StackTrace = stacktrace;
    }

    /// <summary>
    /// Lets a subclass derive a replacement issue that keeps the id and type of an existing one but
    /// takes a new stack trace.
    /// </summary>
    protected Issue(Issue issue, StackTrace newStackTrace)
    {
      IssueId = issue.IssueId;
      Type = issue.Type;
      StackTrace = newStackTrace;
    }

    /// <summary>
    /// Implementations return a new issue rather than changing this one. Callers must pass
    /// occurrences of the concrete kind the subclass expects, because the generic subclass casts
    /// them.
    /// </summary>
    public abstract Issue GetUpdated(Occurrence lastOccurrence,
                                     Occurrence maxOccurrence,
                                     Occurrence lastOccurrenceOverThreshold,
                                     StackTrace stackTrace);

    public abstract SessionIssue ToSessionIssue(SessionId sessionId);

    /// <summary>
    /// Compares only IssueId, so two issues of different concrete types with the same id are equal
    /// here; IdComparer differs by also checking the runtime type.
    /// </summary>
    public bool Equals(Issue other) => other != null && IssueId.Equals(other.IssueId);

    public override int GetHashCode() => IssueId.GetHashCode();

    public override bool Equals(object? obj) => obj is Issue other && this.Equals(other);

    public override string ToString() => $"Id: {this.IssueId}, IssueType: {this.Type}";

    /// <summary>
    /// Comparer for collections keyed by issue identity where issues of different runtime types
    /// must stay distinct.
    /// </summary>
    public static IEqualityComparer<Issue> IdComparer { get; } = new IssueIdEqualityComparer();

    private sealed class IssueIdEqualityComparer : IEqualityComparer<Issue>
    {
      public bool Equals(Issue? x, Issue? y)
      {
        if (ReferenceEquals(x, y)) return true;
        if (ReferenceEquals(x, null)) return false;
        if (ReferenceEquals(y, null)) return false;
        // Issues of different runtime types never compare equal, even with the same IssueId.
        // Hashing by id alone stays consistent with this, because issues that compare equal always
        // share an id.
        if (x.GetType() != y.GetType()) return false;
        return x.IssueId.Equals(y.IssueId);
      }

      public int GetHashCode(Issue obj) => obj.IssueId.GetHashCode();
    }
  }

  /// <summary>
  /// The two type parameters type the payload and the occurrences; the untyped base overrides just
  /// return the typed properties.
  /// </summary>
  public class Issue<TIssuePayload, TOccurrencePayload> : Issue where TIssuePayload : IIssuePayload<TIssuePayload>
                                                                where TOccurrencePayload : IOccurrencePayload
  {
    public TIssuePayload ConcretePayload { get; }

    public override IIssuePayload Payload => ConcretePayload;

    public Occurrence<TOccurrencePayload> LastConcreteOccurrence { get; }

    public override Occurrence LastOccurrence => LastConcreteOccurrence;

    public Occurrence<TOccurrencePayload> MaxConcreteOccurrence { get; }

    public override Occurrence MaxOccurrence => MaxConcreteOccurrence;

    public Occurrence<TOccurrencePayload> LastConcreteOccurrenceOverThreshold { get; }

    public override Occurrence LastOccurrenceOverThreshold => LastConcreteOccurrenceOverThreshold;

    public Issue(IssueId issueId,
                 IssueType type,
                 TIssuePayload concretePayload,
                 Occurrence<TOccurrencePayload> lastOccurrence,
                 Occurrence<TOccurrencePayload> maxOccurrence,
                 Occurrence<TOccurrencePayload> lastOccurrenceOverThreshold,
                 StackTrace stacktrace) :
      base(issueId, type, stacktrace)
    {
      ConcretePayload = concretePayload;
      LastConcreteOccurrence = lastOccurrence;
      MaxConcreteOccurrence = maxOccurrence;
      LastConcreteOccurrenceOverThreshold = lastOccurrenceOverThreshold;
    }

    /// <summary>
    /// Copy constructor used by GetUpdated: it takes the payload, id and type from the source issue
    /// and replaces everything else.
    /// </summary>
    public Issue(Issue<TIssuePayload, TOccurrencePayload> issue,
                 Occurrence<TOccurrencePayload> newLastOccurrence,
                 Occurrence<TOccurrencePayload> maxOccurrence,
                 Occurrence<TOccurrencePayload> newLastOccurrenceOverThreshold,
                 StackTrace? newStackTrace) :
      base(issue.IssueId, issue.Type, newStackTrace)
    {
      ConcretePayload = issue.ConcretePayload;
      LastConcreteOccurrence = newLastOccurrence;
      MaxConcreteOccurrence = maxOccurrence;
      LastConcreteOccurrenceOverThreshold = newLastOccurrenceOverThreshold;
    }

    /// <summary>
    /// Casts each Occurrence to Occurrence&lt;TOccurrencePayload&gt;, so passing an occurrence
    /// whose runtime type is a different Occurrence kind throws InvalidCastException.
    /// </summary>
    public override Issue GetUpdated(Occurrence lastOccurrence,
                                     Occurrence maxOccurrence,
                                     Occurrence lastOccurrenceOverThreshold,
                                     StackTrace? stackTrace) =>
      new Issue<TIssuePayload, TOccurrencePayload>(this, (Occurrence<TOccurrencePayload>)lastOccurrence,
                                                   (Occurrence<TOccurrencePayload>)maxOccurrence,
                                                   (Occurrence<TOccurrencePayload>)lastOccurrenceOverThreshold,
                                                   stackTrace);

    /// <summary>
    /// The session issue receives the session id plus this issue's id, type, stack trace, payload
    /// and all three occurrences.
    /// </summary>
    public override SessionIssue ToSessionIssue(SessionId sessionId) =>
      new SessionIssue<TIssuePayload, TOccurrencePayload>(sessionId, IssueId, Type, StackTrace, ConcretePayload,
                                                          LastConcreteOccurrence, MaxConcreteOccurrence,
                                                          LastConcreteOccurrenceOverThreshold);
  }
}
