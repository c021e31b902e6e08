/*
 * InterceptContinue returns a bool reporting whether a continue is intercepted.
 */
namespace Mono.Debugging.Backend.Threads;

public interface IContinueHandler
{
  bool InterceptContinue();
}
