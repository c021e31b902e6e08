using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An object of the debuggee; the engine's interpreter context reads it by its address.
  /// </summary>
  public abstract class RealObjectStackValue : InterpreterStackValueBase, IRealInterpreterStackValue, ICanBeDefaultValue
  {
    protected RealObjectStackValue(IMetadataType type) : base(type)
    {
    }

    public abstract long Address { get; }

    public bool IsDefaultValue => Address == 0;
  }
}
