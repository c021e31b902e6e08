namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// How many iterations of a loop prediction has run.
  /// </summary>
  public class DFALoopIterationCountInfo
  {
    public DFALoopIterationCountInfo(int loopId, int iterationCount)
    {
      LoopId = loopId;
      IterationCount = iterationCount;
    }

    public int LoopId { get; }
    public int IterationCount { get; }
  }
}
