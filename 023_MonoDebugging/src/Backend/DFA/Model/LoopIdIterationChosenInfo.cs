namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// The frontend's choice of which iteration of a loop to show.
  /// </summary>
  public class LoopIdIterationChosenInfo
  {
  }
}
