// Stands in for the host build script's subplatform: a named group of the product's assemblies.
using System.Collections.Generic;

namespace JetBrains.Application.BuildScript.Solution;

public class Subplatform
{
  public Subplatform(SubplatformName name, IReadOnlyCollection<string> assemblyNames)
  {
    Name = name;
    AssemblyNames = assemblyNames;
  }

  public SubplatformName Name { get; }

  public IReadOnlyCollection<string> AssemblyNames { get; }
}
