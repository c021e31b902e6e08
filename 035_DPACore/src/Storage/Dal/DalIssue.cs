using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored issue: its type, its stack and its last, largest and last-over-threshold occurrences.
  /// The payload is kept apart, per issue type.
  /// </summary>
  public readonly record struct DalIssue(
    IssueType Type,
    StackTraceId StackTraceId,
    OccurrenceId LastOccurrenceId,
    OccurrenceId MaxOccurrenceId,
    OccurrenceId LastOccurrenceOverThresholdId);
}
