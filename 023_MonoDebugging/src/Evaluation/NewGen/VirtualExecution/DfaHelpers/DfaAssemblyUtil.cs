using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.DfaHelpers
{
  /// <summary>
  /// Tells the methods of the assembly that execution prediction compiles (its tracking calls).
  /// </summary>
  public static class DfaAssemblyUtil
  {
    public static bool IsFromDfaAssembly(IMetadataMethod method) =>
      method.DeclaringType?.DeclaringAssemblyName?.Name == DFARoslynTypeCompilerUtils.DFAAssemblyName;
  }
}
