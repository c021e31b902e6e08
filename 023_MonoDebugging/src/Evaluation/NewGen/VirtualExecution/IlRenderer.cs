using JetBrains.Metadata.IL;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// Writes IL instructions as text for the evaluation's trace.
  /// </summary>
  public static class IlRenderer
  {
    /// <summary>"IL_0004: ldc.i4.s 42"; a branch shows its target's offset.</summary>
    public static string GetInstructionString(Instruction instruction)
    {
      var text = $"IL_{instruction.Offset:X4}: {instruction.Code}";
      return instruction.Operand == null ? text : $"{text} {instruction.Operand}";
    }
  }
}
