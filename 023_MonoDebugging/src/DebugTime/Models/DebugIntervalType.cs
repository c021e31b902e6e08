/*
 * Names three kinds of debug interval; Evaluation is 0, Stoppage is 2.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.DebugTime.Models
{
  public enum DebugIntervalType
  {
    Evaluation,
    StoppageEtw,
    Stoppage,
  }
}
