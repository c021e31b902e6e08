using JetBrains.Metadata.IL;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA.LoopsTracking;

/// <summary>
/// Loop tracker is based on the actual execution of the method flow, not on the IL code jumps
/// </summary>
public interface ILoopTracker : IReadOnlyLoopTracker
{
    /// <summary>
    /// Outputs tell whether this is the loop's first pass and how many passes there have been so
    /// far.
    /// </summary>
    void TrackNewIteration(int loopId, out bool isFirstLoopIteration, out int iterationCount);
    void TrackGraySpanInfo(DFAGraySpanInfo spanInfo);
    void TrackHintInfo(DFAHintInfo spanInfo);
    /// <summary>
    /// Ends tracking of the given loop.
    /// </summary>
    void TrackEndOfLoop(int loopId);
    void TrackHighlightFollowUp(DFAPredictedStatementInfo info);
    /// <summary>
    /// Exception jumps can leave loops, so they must be reported here as well.
    /// </summary>
    void OnExceptionHandling(Instruction instructionBeforeJump, Instruction instructionAfterJump);
    void TrackExceptionInfo(ExceptionPredictionAbortedInfo info);
}
