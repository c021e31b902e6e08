/*
 * Immutable pair of an IL instruction and the instruction it is redirected to. These pairs are
 * collected per sequence point and sorted by the first instruction's offset when points are
 * merged.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.IL;

namespace Debugger.Common.ManagedSymbols
{
  public struct ExtendedInstruction
  {
    public Instruction Instruction { get; }
    public Instruction RedirectedInstruction { get; }

    public ExtendedInstruction([NotNull] Instruction instruction, [NotNull] Instruction redirectedInstruction)
    {
      Instruction = instruction;
      RedirectedInstruction = redirectedInstruction;
    }

    // as public constructor
    public static ExtendedInstruction Create([NotNull] Instruction instruction, [NotNull] Instruction redirectedInstruction)
    {
      return new ExtendedInstruction(instruction, redirectedInstruction);
    }
  }
}
