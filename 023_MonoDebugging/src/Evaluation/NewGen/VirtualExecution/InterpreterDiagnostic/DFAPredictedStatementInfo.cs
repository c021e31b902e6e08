namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// A statement execution prediction says runs next, with the loops it lies in.
  /// </summary>
  public class DFAPredictedStatementInfo
  {
    public DFAPredictedStatementInfo(int startLine, int endLine, int startColumn, int endColumn, int[] loopIds)
    {
      StartLine = startLine;
      EndLine = endLine;
      StartColumn = startColumn;
      EndColumn = endColumn;
      LoopIds = loopIds;
    }

    public int StartLine { get; private set; }
    public int EndLine { get; private set; }
    public int StartColumn { get; }
    public int EndColumn { get; }
    public int[] LoopIds { get; }

    /// <summary>Moves the span from the compiled method's lines to the document's.</summary>
    public void AddLineOffset(int offset)
    {
      StartLine += offset;
      EndLine += offset;
    }
  }
}
