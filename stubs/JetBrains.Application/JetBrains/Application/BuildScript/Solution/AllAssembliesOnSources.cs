// Stands in for the host build script's artifact listing the subplatforms built from sources.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Application.BuildScript.Solution;

public class AllAssembliesOnSources
{
  public AllAssembliesOnSources(IEnumerable<SubplatformOnSources> subplatforms) => Subplatforms = subplatforms.ToList();

  public IReadOnlyList<SubplatformOnSources> Subplatforms { get; }

  /// <summary>The product's source home, where the subplatforms' folders are.</summary>
  public JetBrains.Util.FileSystemPath ProductHomeDir { get; init; }

  public bool Has(SubplatformName name) => Subplatforms.Any(s => s.Name.Equals(name));
}
