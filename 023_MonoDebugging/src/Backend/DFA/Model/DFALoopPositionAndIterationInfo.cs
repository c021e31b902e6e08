namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// A loop's counter position with its iteration count, sent together.
  /// </summary>
  public class DFALoopPositionAndIterationInfo
  {
    public DFALoopPositionAndIterationInfo(DFALoopPositionInfo position, DFALoopIterationCountInfo iteration)
    {
      Position = position;
      Iteration = iteration;
    }

    public DFALoopPositionInfo Position { get; }
    public DFALoopIterationCountInfo Iteration { get; }
  }
}
