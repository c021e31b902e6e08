namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// Progress of a prediction run.
  /// </summary>
  public class DFAProgressInfo
  {
  }
}
