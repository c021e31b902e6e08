/*
 * Cancels work globally, or cancels only evaluations through CancelEvaluations.
 */
namespace Mono.Debugging.Tools
{
  public interface IGlobalCancellable
  {
    void Cancel(bool needToCompleteImmediateEvaluations);
    void CancelEvaluations();
  }
}
