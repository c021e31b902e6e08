/*
 * A DFA result that carries only a completion status: every collection handed to the base is empty
 * and the last base argument is null.
 */
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA
{
  public class DFACompletedResult : DFAResult
  {
    public DFACompletionStatus CompletionStatus { get; }

    private DFACompletedResult(DFACompletionStatus completionStatus) : base(
      System.Array.Empty<DFAGraySpanInfo>(),
      System.Array.Empty<DFAHintInfo>(),
      System.Array.Empty<DFAPredictedStatementInfo>(),
      System.Array.Empty<ExceptionPredictionAbortedInfo>(),
      System.Array.Empty<DFAProgressInfo>(),
      null)
    {
      CompletionStatus = completionStatus;
    }

    /// <summary>
    /// The only way to build one, because the constructor is private.
    /// </summary>
    public static DFACompletedResult Create(DFACompletionStatus completionStatus)
    {
      return new DFACompletedResult(completionStatus);
    }
  }
}
