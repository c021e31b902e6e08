/*
 * Chooses timeline or sampling as the performance profiling mode.
 */
namespace JetBrains.DPA.Protocol.Core
{
  public enum ProtocolPerformanceProfilingMode
  {
    Timeline,
    Sampling
  }
}
