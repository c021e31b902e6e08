using JetBrains.Metadata.IL;

namespace Mono.Debugging.Backend.DFA.LoopsTracking;

/// <summary>
/// Maps IL jumps to loop structure.
/// </summary>
public interface IILToLoopsMatcher
{
  // represents how many loops we have exited after we jumped from instructionBeforeJump.
  public int GetNumberOfLoopsWeExited(Instruction instructionBeforeJump, Instruction instructionAfterJump);
}
