using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA;

/// <summary>
/// The assemblies the predicted code refers to, as loaded metadata and as names still to be found.
/// </summary>
public class DfaCollectedAssembliesResult(IReadOnlyCollection<IMetadataAssembly> assemblies, IReadOnlyCollection<AssemblyNameInfo> assemblyNameInfo)
{
  public IReadOnlyCollection<IMetadataAssembly> Assemblies { get; } = assemblies;
  public IReadOnlyCollection<AssemblyNameInfo> AssemblyNameInfo { get; } = assemblyNameInfo;
}
