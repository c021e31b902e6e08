using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames
{
  /// <summary>
  /// One interpreted method call: its body, locals and arguments.
  /// </summary>
  public interface IILInterpreterStackFrame
  {
    IMethodBody MethodBody { get; }

    IInterpreterStackValueOrigin GetLocal(int index);

    IInterpreterStackValueOrigin GetArgument(int index);
  }
}
