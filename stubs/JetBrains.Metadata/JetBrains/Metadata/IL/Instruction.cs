// Stand-in for the host metadata reader's IL instruction: its offset in the method body, its opcode and operand.
namespace JetBrains.Metadata.IL
{
  public class Instruction
  {
    public Instruction(int offset)
    {
      Offset = offset;
    }

    public Instruction(int offset, Opcode code, object operand = null) : this(offset)
    {
      Code = code;
      Operand = operand;
    }

    public int Offset { get; }

    public Opcode Code { get; }

    /// <summary>The decoded operand; for a branch, the offset of its target instruction.</summary>
    public object Operand { get; }

    /// <summary>The called method, where the operand was resolved to one; null otherwise.</summary>
    public JetBrains.Metadata.Reader.API.MethodSpecification TryGetMethodSpecificationOperand() => Operand as JetBrains.Metadata.Reader.API.MethodSpecification;

    /// <summary>The index in the body's instructions of the instruction this branch jumps to.</summary>
    public int GetBranchTargetInstructionIndex(Instruction[] instructions)
    {
      int target = System.Convert.ToInt32(Operand);
      int index = System.Array.FindIndex(instructions, instruction => instruction.Offset == target);
      if (index < 0)
        throw new System.InvalidOperationException($"No instruction at IL offset {target}");
      return index;
    }
  }
}
