/*
 * Connects three signals from the current solution's dotCover settings-host model to the filtering
 * settings, so protocol requests can clear or extend the excluded-assembly and excluded-attribute
 * filters. The constructor subscribes for the given lifetime. Each add handler reads the stored
 * filter string, parses it into entries, appends one entry and writes the serialized list back.
 */
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.Model.Interface.Filtering;
using JetBrains.dotCover.Model.Interface.Settings;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Rider.Backend.Features;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Components
{
  [SolutionComponent(InstantiationEx.LegacyDemandAnyThreadSafe)]
  internal class RiderSettingsHost
  {
    private readonly IFilteringSettings myFilteringSettings;

    public RiderSettingsHost(Lifetime lifetime, SolutionModel solutionModel, IFilteringSettings filteringSettings)
    {
      solutionModel.AssertNotNull("solutionModel");
      myFilteringSettings = filteringSettings.AssertNotNull("filteringSettings");

      var settingsHostModel = solutionModel.GetCurrentSolution().GetDotCoverModel().SettingsHost;
      settingsHostModel.ResetFilters.Advise(lifetime, ResetFilters);
      settingsHostModel.AddExcludedAssemblyFilter.Advise(lifetime, AddExcludedAssemblyFilter);
      settingsHostModel.AddExcludedAttributeFilter.Advise(lifetime, AddExcludedAttributeFilter);
    }

    /// <summary>
    /// Both exclusion lists are cleared by storing empty strings; the Unit argument carries no
    /// data.
    /// </summary>
    private void ResetFilters(Unit u)
    {
      myFilteringSettings.SetExcludedAssembliesString(string.Empty);
      myFilteringSettings.SetExcludedAttributesString(string.Empty);
    }

    private void AddExcludedAssemblyFilter(string value)
    {
      // The parsed entries are copied into a mutable list so the new value can be appended with
      // its flag set to true. No duplicate check is made here, so adding the same value twice
      // appends it twice before serialization.
      var entries = FilterEntriesSerializer.ParseOrGetEmpty(myFilteringSettings.GetExcludedAssembliesString()).ToList();
      entries.Add(new FilterEntry(value, true));
      myFilteringSettings.SetExcludedAssembliesString(FilterEntriesSerializer.Serialize(entries));
    }

    private void AddExcludedAttributeFilter(string value)
    {
      // Same read, append and write-back sequence as the assembly handler, applied to the
      // attribute exclusion string.
      var entries = FilterEntriesSerializer.ParseOrGetEmpty(myFilteringSettings.GetExcludedAttributesString()).ToList();
      entries.Add(new FilterEntry(value, true));
      myFilteringSettings.SetExcludedAttributesString(FilterEntriesSerializer.Serialize(entries));
    }
  }
}
