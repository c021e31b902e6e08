/*
 * Read-only lookup of build output assemblies by assembly name, backed by a one-to-many map, with
 * the solution directory alongside. Exact-key lookups go to the map. The flattened list of all
 * values is built on first use and cached, and lookups by plain name scan that list.
 */
using System;
using System.Linq;
using Debugger.Common.OutputAssemblies;
using JetBrains.Annotations;
using JetBrains.Metadata.Utils;
using JetBrains.Util;

namespace Mono.Debugging.ExternalProviders
{
  public class OutputAssembliesInfo : IOutputAssembliesInfo
  {
    [NotNull] public string SolutionDirectory { get; }

    /// <summary>
    /// Built over an empty map and an empty directory string, so IsEmpty holds for it.
    /// </summary>
    public static readonly OutputAssembliesInfo EmptyInstance =
      new OutputAssembliesInfo(new OneToListMap<AssemblyNameInfo, DebuggerOutputAssemblyInfo>(), string.Empty);

    [CanBeNull] private System.Collections.Generic.List<DebuggerOutputAssemblyInfo> myAllOutputAssemblies;
    private readonly OneToListMap<AssemblyNameInfo, DebuggerOutputAssemblyInfo> myOutputAssembliesInfo;

    public int Count => myOutputAssembliesInfo.Count;
    public bool IsEmpty => Count == 0;

    public System.Collections.Generic.IReadOnlyList<DebuggerOutputAssemblyInfo> AllOutputAssemblies =>
      myAllOutputAssemblies ??= myOutputAssembliesInfo.Values.ToList();

    public OutputAssembliesInfo([NotNull] OneToListMap<AssemblyNameInfo, DebuggerOutputAssemblyInfo> outputAssembliesInfo,
                                [NotNull] string solutionDirectory)
    {
      SolutionDirectory = solutionDirectory;
      myOutputAssembliesInfo = outputAssembliesInfo;
    }

    [CanBeNull]
    public DebuggerOutputAssemblyInfo? TryOutputAssemblyInfo(AssemblyNameInfo assemblyNameInfo)
    {
      // When a name maps to several outputs, only the first stored one is returned; null when
      // there are none.
      var values = myOutputAssembliesInfo.GetValuesSafe(assemblyNameInfo);
      if (!values.Any())
        return null;

      return values.First();
    }

    public System.Collections.Generic.IReadOnlyCollection<DebuggerOutputAssemblyInfo> GetOutputAssemblies(
      AssemblyNameInfo assemblyNameInfo) =>
      myOutputAssembliesInfo.GetValuesCollection(assemblyNameInfo);

    public System.Collections.Generic.IReadOnlyCollection<DebuggerOutputAssemblyInfo> GetOutputAssemblies(
      string assemblyName) =>
      AllOutputAssemblies.Where(assembly => assembly.AssemblyNameInfo.Name.Equals(assemblyName)).ToIReadOnlyList();
  }
}
