using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored occurrence: the session it was seen in and its payload of fixed size.
  /// </summary>
  public readonly record struct DalOccurrence<TPayload>(DalBaseOccurrence BaseOccurrence, TPayload Payload)
    where TPayload : unmanaged, IDalOccurrencePayload
  {
    public DalOccurrence(SessionId sessionId, TPayload payload) : this(new DalBaseOccurrence(sessionId), payload)
    {
    }
  }
}
