namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// A hint execution prediction shows at a span (the value a condition takes), with the loops it lies in.
  /// </summary>
  public class DFAHintInfo
  {
    public DFAHintInfo(int startLine, int startColumn, int endLine, int endColumn, bool value, int[] loopIds)
    {
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
      Value = value;
      LoopIds = loopIds;
    }

    public int StartLine { get; private set; }
    public int StartColumn { get; }
    public int EndLine { get; private set; }
    public int EndColumn { get; }
    public bool Value { get; }
    public int[] LoopIds { get; }

    public void AddLineOffset(int offset)
    {
      StartLine += offset;
      EndLine += offset;
    }
  }
}
