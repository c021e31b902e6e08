// Stands in for the host build script's subplatform that is built from sources here, not taken as packages.
using System.Collections.Generic;

namespace JetBrains.Application.BuildScript.Solution;

public class SubplatformOnSources : Subplatform
{
  public SubplatformOnSources(SubplatformName name, IReadOnlyCollection<string> assemblyNames) : base(name, assemblyNames)
  {
  }
}
