namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// Tells that prediction stopped at an exception it could not follow.
  /// </summary>
  public class ExceptionPredictionAbortedInfo
  {
  }
}
