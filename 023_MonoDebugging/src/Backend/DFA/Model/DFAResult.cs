/*
 * Collects the outputs of one prediction step. The constructor runs each input sequence once with
 * ToList, so later changes to the source don't show here. The lists themselves stay mutable.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// What one prediction step sends: spans to grey, hints, predicted statements, aborts, progress
  /// and a loop's counter.
  /// </summary>
  public class DFAResult
  {
    public DFAResult(IEnumerable<DFAGraySpanInfo> graySpanInfos, IEnumerable<DFAHintInfo> dfaHintInfos,
      IEnumerable<DFAPredictedStatementInfo> highlightPredictedExecutionStatements,
      IEnumerable<ExceptionPredictionAbortedInfo> predictionAbortedInfos, IEnumerable<DFAProgressInfo> dfaProgressInfos,
      DFALoopPositionAndIterationInfo dfaLoopPositionAndIterationInfo)
    {
      // ToList throws ArgumentNullException on a null sequence, so a kind with nothing to send
      // must be an empty sequence, not null.
      GraySpanInfos = graySpanInfos.ToList();
      DfaHintInfos = dfaHintInfos.ToList();
      HighlightPredictedExecutionStatements = highlightPredictedExecutionStatements.ToList();
      PredictionAbortedInfos = predictionAbortedInfos.ToList();
      DFAProgressInfos = dfaProgressInfos.ToList();
      // Kept as given, with no null check. This is the only member that can be replaced after
      // construction.
      DFALoopPositionAndIterationInfo = dfaLoopPositionAndIterationInfo;
    }

    public List<DFAGraySpanInfo> GraySpanInfos { get; }
    public List<DFAHintInfo> DfaHintInfos { get; }
    public List<DFAPredictedStatementInfo> HighlightPredictedExecutionStatements { get; }
    public List<ExceptionPredictionAbortedInfo> PredictionAbortedInfos { get; }
    public List<DFAProgressInfo> DFAProgressInfos { get; }
    public DFALoopPositionAndIterationInfo DFALoopPositionAndIterationInfo { get; set; }
  }
}
