using System.Threading;

namespace Mono.Debugging.Evaluation
{
  public static class EvaluationCancellationTokenEx
  {
    /// <summary>
    /// True when the work runs for an evaluation the IDE asked for, which hands in a token it can cancel;
    /// plain expansions of a value run with none.
    /// </summary>
    public static bool IsHandlingEvaluation(this CancellationToken token) => token.CanBeCanceled;
  }
}
