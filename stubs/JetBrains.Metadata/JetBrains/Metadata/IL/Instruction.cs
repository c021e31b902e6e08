// Stand-in for the host metadata reader's IL instruction: its offset in the method body.
namespace JetBrains.Metadata.IL
{
  public class Instruction
  {
    public Instruction(int offset)
    {
      Offset = offset;
    }

    public int Offset { get; }
  }
}
