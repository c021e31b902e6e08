// Stand-in for the host metadata reader's IL opcode: one shared instance per code (see Opcodes).
namespace JetBrains.Metadata.IL
{
  public sealed class Opcode
  {
    internal Opcode(OpcodeValue value)
    {
      Value = value;
    }

    public OpcodeValue Value { get; }

    public override string ToString() => Value.ToString().ToLowerInvariant().Replace('_', '.');
  }
}
