namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// A statement execution prediction says runs next, with the loops it lies in: a span kept as a greyed one is.
  /// </summary>
  public class DFAPredictedStatementInfo : DFAGraySpanInfo
  {
    public DFAPredictedStatementInfo(int startLine, int endLine, int startColumn, int endColumn, int[] loopIds)
      : base(startLine, endLine, startColumn, endColumn, loopIds)
    {
    }
  }
}
