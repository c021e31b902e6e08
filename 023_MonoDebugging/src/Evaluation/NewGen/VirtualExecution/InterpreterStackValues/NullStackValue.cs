/*
 * The null reference: it always counts as default for brtrue and brfalse tests, and prints as
 * "null".
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// The null reference (ldnull), optionally typed.
  /// </summary>
  public class NullStackValue : InterpreterStackValueBase, ICanBeDefaultValue
  {
    /// <summary>
    /// Callers may omit the type, which leaves Type null.
    /// </summary>
    public NullStackValue(IMetadataType type = null) : base(type)
    {
    }

    public bool IsDefaultValue => true;

    public override string ToString() => "null";
  }
}
