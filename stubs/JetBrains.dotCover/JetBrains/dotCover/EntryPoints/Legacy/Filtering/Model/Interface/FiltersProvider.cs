// Stands in for the coverage engine's runtime filters: the enabled entries of the filter settings.
using System.Linq;
using JetBrains.Application;
using JetBrains.dotCover.Model.Interface.Filtering;
using JetBrains.dotCover.Model.Interface.Settings;

namespace JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;

[ShellComponent]
public class FiltersProvider : IFiltersProvider
{
  private readonly IFilteringSettings mySettings;

  public FiltersProvider(IFilteringSettings settings) => mySettings = settings;

  public string[] GetExcludedAssemblies() => Enabled(mySettings.GetExcludedAssembliesString());

  public string[] GetExcludedAttributes() => Enabled(mySettings.GetExcludedAttributesString());

  private static string[] Enabled(string json) => FilterEntriesSerializer.ParseOrGetEmpty(json).Where(e => e.Enabled).Select(e => e.Value).ToArray();
}
