/*
 * Manages operation lifetimes: it creates named lifetimes with a cancellation policy that defaults
 * to session continue, pushes a context, terminates the current one and cancels evaluations.
 */
using JetBrains.Lifetimes;

namespace Mono.Debugging.Tools
{
  public interface IOperationsController
  {
    LifetimeDefinition CreateLifetime(string description, CancellationPolicy cancellationPolicy = CancellationPolicy.OnSessionContinue);

    void PushNewContext(Lifetime lifetime);

    void TerminateCurrentContext(CancellationPolicy cancellationPolicy = CancellationPolicy.OnSessionContinue);

    void CancelEvaluations();
  }
}
