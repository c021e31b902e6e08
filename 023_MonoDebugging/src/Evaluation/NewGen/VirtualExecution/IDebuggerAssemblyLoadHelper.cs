using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// Loads into the debuggee the assemblies an expression needs and the frame's domain lacks.
  /// </summary>
  public interface IDebuggerAssemblyLoadHelper
  {
    /// <summary>Loads the Linq library assembly into the frame's domain.</summary>
    void LoadLinq(IStackFrame frame, IEvaluationOptions options);

    /// <summary>Loads the assemblies the frame's module references; true when one was loaded.</summary>
    bool LoadRequiredAssemblies(IStackFrame frame, IEvaluationOptions options);
  }
}
