/*
 * A record pairing an allowed flag with an optional reason. AllowedInstance builds a new allowed
 * result on each read.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Client
{
  public record EvaluationAllowedResult(bool Allowed, [CanBeNull] string NotAllowedReason)
  {
    public static EvaluationAllowedResult AllowedInstance => new(true, null);
  }
}
