// Stand-in for the host metadata reader's IL instruction: its offset in the method body and its opcode.
namespace JetBrains.Metadata.IL
{
  public class Instruction
  {
    public Instruction(int offset)
    {
      Offset = offset;
    }

    public Instruction(int offset, Opcode code) : this(offset)
    {
      Code = code;
    }

    public int Offset { get; }

    public Opcode Code { get; }
  }
}
