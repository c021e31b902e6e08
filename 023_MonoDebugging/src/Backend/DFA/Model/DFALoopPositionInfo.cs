namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// Where a loop's iteration counter is shown: the loop and the position after its condition.
  /// </summary>
  public class DFALoopPositionInfo
  {
    public DFALoopPositionInfo(int loopId, int line, int column)
    {
      LoopId = loopId;
      Line = line;
      Column = column;
    }

    public int LoopId { get; }
    public int Line { get; private set; }
    public int Column { get; }

    public void AddOffset(int offset) => Line += offset;
  }
}
