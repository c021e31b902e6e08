// Stands in for the coverage engine's runtime filters: masks of excluded assemblies and attributes.

namespace JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;

public interface IFiltersProvider
{
  string[] GetExcludedAssemblies();

  string[] GetExcludedAttributes();
}
