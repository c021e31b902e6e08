using DPA.Core.Model.Id;
using DPA.Core.Model.Session;

namespace DPA.Core.Model
{
  /// <summary>
  /// An occurrence with its payload; the metric is the payload's.
  /// </summary>
  public class Occurrence<TOccurrencePayload> : Occurrence where TOccurrencePayload : IOccurrencePayload
  {
    public Occurrence(OccurrenceId id, TOccurrencePayload payload, SessionInfo sessionInfo) : base(id, sessionInfo)
    {
      Payload = payload;
    }

    public TOccurrencePayload Payload { get; }
    public override long Metric => Payload.Metric;
  }
}
