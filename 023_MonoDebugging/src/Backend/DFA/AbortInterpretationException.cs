/*
 * Exception that stops interpretation and carries the IL instruction on which interpretation was
 * stopped.
 */
using System;
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Backend.DFA
{
  public class AbortInterpretationException : Exception
  {
    public readonly Instruction InstructionWeStopInterpOn;

    public AbortInterpretationException(Instruction instructionWeStopInterpOn)
    {
      InstructionWeStopInterpOn = instructionWeStopInterpOn;
    }
  }
}
