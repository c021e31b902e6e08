// Stands in for the host build script's artifact listing every subplatform of the product, from sources and from packages.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Application.BuildScript.Solution;

public class AllAssembliesOnEverything
{
  public AllAssembliesOnEverything(IEnumerable<Subplatform> subplatforms) => Subplatforms = subplatforms.ToList();

  public IReadOnlyList<Subplatform> Subplatforms { get; }

  /// <summary>
  /// The subplatform whose assemblies include the one declaring T, or null.
  /// </summary>
  public Subplatform FindSubplatformByClass<T>()
  {
    var assemblyName = typeof(T).Assembly.GetName().Name;
    return Subplatforms.FirstOrDefault(s => s.AssemblyNames.Contains(assemblyName));
  }
}
