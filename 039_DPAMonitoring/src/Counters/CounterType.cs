/*
 * Enumerates the two counter kinds used by monitoring: Metric and Rate.
 */
namespace DPA.Monitoring.Counters {
  internal enum CounterType {
    Metric,
    Rate
  }
}
