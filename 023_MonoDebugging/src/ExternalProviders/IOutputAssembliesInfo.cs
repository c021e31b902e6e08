/*
 * Declares read access to the solution's build outputs: the full list with its count and
 * emptiness, and lookups by parsed or plain assembly name.
 */
using System.Collections.Generic;
using Debugger.Common.OutputAssemblies;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.ExternalProviders
{
  /// <summary>
  /// The solution's build outputs, looked up by assembly name.
  /// </summary>
  public interface IOutputAssembliesInfo
  {
    string SolutionDirectory { get; }
    int Count { get; }
    bool IsEmpty { get; }
    IReadOnlyList<DebuggerOutputAssemblyInfo> AllOutputAssemblies { get; }
    /// <summary>
    /// Gives one matching output or null; the overloads below return a collection instead.
    /// </summary>
    DebuggerOutputAssemblyInfo? TryOutputAssemblyInfo(AssemblyNameInfo assemblyNameInfo);
    IReadOnlyCollection<DebuggerOutputAssemblyInfo> GetOutputAssemblies(AssemblyNameInfo assemblyNameInfo);
    IReadOnlyCollection<DebuggerOutputAssemblyInfo> GetOutputAssemblies(string assemblyName);
  }
}
