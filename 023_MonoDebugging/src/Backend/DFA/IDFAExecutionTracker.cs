/*
 * Records IL instructions during analysis, and separately marks the last instruction when the
 * analysis fails or finishes successfully.
 */
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Backend.DFA;

public interface IDFAExecutionTracker
{
    void Track(Instruction instruction);
    void TrackAsLastInstructionOnAnalysisFail(Instruction instruction);
    void TrackAsLastInstructionOnSuccessfullyFinishedAnalysis(Instruction instruction);
}
