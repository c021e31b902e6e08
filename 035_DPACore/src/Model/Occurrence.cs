using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// One time an issue was seen: in which session, and how much (the metric).
  /// </summary>
  public abstract class Occurrence
  {
    protected Occurrence(OccurrenceId id, SessionInfo sessionInfo)
    {
      Id = id;
      SessionInfo = sessionInfo;
    }

    public OccurrenceId Id { get; }
    public SessionInfo SessionInfo { get; }
    public abstract long Metric { get; }
  }
}
