/*
 * Exposes an occurrence payload's Metric as a 64-bit signed value.
 */
namespace DPA.Core.Storage.Dal
{
  public interface IDalOccurrencePayload
  {
    long Metric { get; }
  }
}
