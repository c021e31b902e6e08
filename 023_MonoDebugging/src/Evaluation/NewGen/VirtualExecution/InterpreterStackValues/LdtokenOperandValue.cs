using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// The handle ldtoken pushes: the type, method or field specification it names.
  /// </summary>
  public class LdtokenOperandValue : InterpreterStackValueBase
  {
    public LdtokenOperandValue(object operand, IMetadataType type) : base(type)
    {
      Operand = operand;
    }

    public object Operand { get; }
  }
}
