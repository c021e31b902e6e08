using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A single-dimension array of the debuggee; its elements are read through the interpreter context.
  /// </summary>
  public abstract class RealSZArrayBase : RealObjectStackValue
  {
    protected RealSZArrayBase(IMetadataType type) : base(type)
    {
    }

    public abstract int Length { get; }
  }
}
