using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An object of the debugger's own runtime handed to a method that runs there (a culture for formatting).
  /// </summary>
  public class DebuggerRuntimeObjectStackValue : InterpreterStackValueBase
  {
    public DebuggerRuntimeObjectStackValue(object value, IMetadataType type) : base(type)
    {
      Value = value;
    }

    public object Value { get; }
  }
}
