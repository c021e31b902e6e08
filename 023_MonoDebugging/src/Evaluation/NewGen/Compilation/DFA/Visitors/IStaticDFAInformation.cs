/*
 * Exposes static data-flow results used to gray out code and highlight a predicted statement.
 * These cover the loops execution stays in, spans grayed per loop for a jump to the next iteration
 * or a break, loop ids grayed because of a return, any remaining gray spans, and the statement
 * predicted to run next.
 */
using System.Collections.Generic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;

public interface IStaticDFAInformation
{
    IReadOnlyList<StaticLoopInformation> LoopsWeStayIn { get; }
    IReadOnlyDictionary<int, IReadOnlyCollection<DFAGraySpanInfo>> LoopIdToGrayOutInfoDueToGoToNextIteration { get; }
    IReadOnlyDictionary<int, GrayOutDueToBreakInfo> LoopIdToGrayOutInfoDueToLoopBreak { get; }
    IReadOnlyList<int> LoopIdsWeGrayOutDueToReturn { get; }
    IReadOnlyList<DFAGraySpanInfo> OtherGrayOutInfos { get; }
    DFAPredictedStatementInfo HighlightPredictedExecutionStatement { get; }

    /// <summary>
    /// Separates loops that have a precondition from every other kind of loop.
    /// </summary>
    public enum LoopType
    {
        WithPredCondition,
        Others
    }

    public record StaticLoopInformation(int LoopNodeId,
                                        LoopType LoopType,
                                        int LineRightToCondition,
                                        int ColumnRightToCondition,
                                        bool IgnoreFirstBeforeIterationCall,
                                        bool IsLoopWithPostConditionWithStartLoopCall,
                                        bool isOnlyFirstIterationTrackableLoop);
    
    
    /// <summary>
    /// Pairs the spans grayed after a break with a flag saying whether the loop must be marked
    /// ended before interpretation.
    /// </summary>
    public record GrayOutDueToBreakInfo(IReadOnlyCollection<DFAGraySpanInfo> GraySpanInfos, bool NeedToMarkLoopAsEndedBeforeInterp);
}
