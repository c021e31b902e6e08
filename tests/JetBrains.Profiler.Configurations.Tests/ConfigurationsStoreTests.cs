/*
 * Checks the built-in profiling configurations in ConfigurationsStore against its templates. This
 * covers counts, ordering, which templates are left out or added, that default selections point at
 * existing configurations, and that each OS selects a configuration made for that OS. It also
 * checks that two configurations made from one template do not share their Info object.
 */
using System;
using System.Linq;
using System.Reflection;
using JetBrains.Application.Settings;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Info;

namespace JetBrains.Profiler.Configurations.Tests;

public class ConfigurationsStoreTests
{
  /// <summary>
  /// Template ids used below, referred to by these names.
  /// </summary>
  private static readonly Guid WinTimeline = Guid.Parse("0B184518-A231-4D7F-A90D-DAC092205D2B");
  private static readonly Guid WinTimelineUnreal = Guid.Parse("02AECACA-11AC-441B-8607-E849B9AC8B59");
  private static readonly Guid UnixExperimentalSampling = Guid.Parse("E480FF80-CAB3-464C-976D-EED82F8970AC");

  [Fact]
  public void BuiltInConfigurationsFollowTheTemplatesAndTheDefaultSelectionsPointAtThem()
  {
    var defaults = ConfigurationsStore.DefaultConfigurations;
    var ordering = ConfigurationsStore.DefaultConfigurationsOrdering;

    // One per template, less the experimental one, plus the Unreal extra right after Windows Timeline.
    Assert.Equal(ConfigurationsStore.Templates.Count, defaults.Count);
    Assert.DoesNotContain(UnixExperimentalSampling, defaults.Keys);
    // The ordering places the Unreal configuration directly after the Windows timeline one.
    Assert.Equal(ordering[WinTimeline] + 1, ordering[WinTimelineUnreal]);
    // Ordering values are exactly 0 to n-1, with no gaps or repeats.
    Assert.Equal(Enumerable.Range(0, defaults.Count), ordering.Values.OrderBy(i => i));
    Assert.Contains("\"SamplesPerSec\":8000", defaults[WinTimelineUnreal]);

    var selections = ConfigurationsStore.DefaultSelectedProfileConfigurationId.Values
      .Concat(ConfigurationsStore.DefaultSelectedAttachConfigurationId.Values)
      .Concat(ConfigurationsStore.DefaultSelectedProfileTestsConfigurationId.Values);
    // Every default selection for profiling, attaching and tests names a configuration that exists
    // among the defaults.
    Assert.All(selections, id => Assert.Contains(id, defaults.Keys));

    // The settings key's description comes from the part's own resources.
    var key = typeof(ConfigurationsStore).GetCustomAttribute<SettingsKeyAttribute>()!;
    // Reads the static property named by DescriptionResourceName on the attribute's resource type.
    var description = key.ResourceType.GetProperty(key.DescriptionResourceName)!.GetValue(null) as string;
    Assert.False(string.IsNullOrEmpty(description));
  }

  [Fact]
  public void EachOsAndRuntimeSelectsAConfigurationMadeForThatOs()
  {
    var selections = ConfigurationsStore.DefaultSelectedProfileConfigurationId
      .Concat(ConfigurationsStore.DefaultSelectedAttachConfigurationId)
      .Concat(ConfigurationsStore.DefaultSelectedProfileTestsConfigurationId);
    Assert.All(selections, selection =>
    {
      // Parses the selected configuration's JSON, takes TemplateId.Id, and finds that template's
      // marker type. The marker's namespace must end in ".Windows" for Windows and ".Unix" for any
      // other OS.
      var templateId = Guid.Parse((string) Newtonsoft.Json.Linq.JObject.Parse(ConfigurationsStore.DefaultConfigurations[selection.Value])["TemplateId"]!["Id"]!);
      var marker = ConfigurationsStore.Templates.Single(t => t.Id.Id == templateId).MarkerType;
      Assert.EndsWith(selection.Key.Os == JetBrains.Rider.Model.Os.Windows ? ".Windows" : ".Unix", marker.Namespace);
    });
  }

  [Fact]
  public void ConfigurationsFromOneTemplateNeverShareTheirSettings()
  {
    var template = ConfigurationsStore.Templates.Single(t => t.Id.Id == WinTimeline);

    var first = ConfigurationsStore.CreateConfigurationFromTemplate(template, Guid.NewGuid());
    var second = ConfigurationsStore.CreateConfigurationFromTemplate(template, Guid.NewGuid());

    Assert.Equal(template.Name, first.Name);
    Assert.IsType<TimelineInfo>(first.Configuration.Info);
    // Each configuration gets its own Info instance.
    Assert.NotSame(first.Configuration.Info, second.Configuration.Info);
    // One template id counts as a memory attach template and another does not.
    Assert.True(ConfigurationsStore.IsMemoryAttachTemplate(Guid.Parse("2DDDEAF3-C9D4-4E5B-8F1D-D61E2CC81214")));
    Assert.False(ConfigurationsStore.IsMemoryAttachTemplate(Guid.Parse("3384C39F-CFF4-4113-9523-C9535123F756")));
  }
}
