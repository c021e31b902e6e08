using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;

/// <summary>
/// What the rewriting of the stopped method learns before it runs: the loops around the statement,
/// the spans to grey on a next iteration, a break or a return, and the statement predicted next.
/// </summary>
public class StaticDFAInformation(
  IReadOnlyList<IStaticDFAInformation.StaticLoopInformation> loopsWeStayIn,
  IReadOnlyDictionary<int, IReadOnlyCollection<DFAGraySpanInfo>> loopIdToGrayOutInfoDueToGoToNextIteration,
  IReadOnlyDictionary<int, IStaticDFAInformation.GrayOutDueToBreakInfo> loopIdToGrayOutInfoDueToLoopBreak,
  IReadOnlyList<int> loopIdsWeGrayOutDueToReturn,
  IReadOnlyList<DFAGraySpanInfo> otherGrayOutInfos,
  DFAPredictedStatementInfo highlightPredictedExecutionStatement) : IStaticDFAInformation
{
  public IReadOnlyList<IStaticDFAInformation.StaticLoopInformation> LoopsWeStayIn { get; } = loopsWeStayIn;
  public IReadOnlyDictionary<int, IReadOnlyCollection<DFAGraySpanInfo>> LoopIdToGrayOutInfoDueToGoToNextIteration { get; } = loopIdToGrayOutInfoDueToGoToNextIteration;
  public IReadOnlyDictionary<int, IStaticDFAInformation.GrayOutDueToBreakInfo> LoopIdToGrayOutInfoDueToLoopBreak { get; } = loopIdToGrayOutInfoDueToLoopBreak;
  public IReadOnlyList<int> LoopIdsWeGrayOutDueToReturn { get; } = loopIdsWeGrayOutDueToReturn;
  public IReadOnlyList<DFAGraySpanInfo> OtherGrayOutInfos { get; } = otherGrayOutInfos;
  public DFAPredictedStatementInfo HighlightPredictedExecutionStatement { get; } = highlightPredictedExecutionStatement;

  /// <summary>Moves every span from the analysed text's lines to the document's (each span once).</summary>
  public void AddLineOffset(int offset)
  {
    var spans = new HashSet<DFAGraySpanInfo>(ReferenceEqualityComparer.Instance);
    foreach (var span in LoopIdToGrayOutInfoDueToGoToNextIteration.Values.SelectMany(x => x)
               .Concat(LoopIdToGrayOutInfoDueToLoopBreak.Values.SelectMany(x => x.GraySpanInfos)).Concat(OtherGrayOutInfos))
      if (spans.Add(span)) span.AddLineOffset(offset);
    HighlightPredictedExecutionStatement?.AddLineOffset(offset);
  }
}
