/*
 * Wraps a string value; it never counts as default, and ToString gives the text itself.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A string (ldstr or a call's result).
  /// </summary>
  public class StringStackValue : InterpreterStackValueBase, ICanBeDefaultValue
  {
    public StringStackValue(string value, IMetadataType type) : base(type)
    {
      Value = value;
    }

    public string Value { get; }

    /// <summary>
    /// Even an empty string counts as non-default, as any non-null reference does.
    /// </summary>
    public bool IsDefaultValue => false;

    public override string ToString() => Value;
  }
}
