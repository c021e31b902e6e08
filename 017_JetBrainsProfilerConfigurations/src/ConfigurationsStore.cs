/*
 * Defines the profiler's stored settings for run configurations, along with the built-in templates
 * and default configurations that back them. The public indexed entries hold user-side state:
 * serialized configurations, order overrides, removed built-ins and the last chosen configuration
 * per OS and runtime. The static part runs at type initialization. Each entry in Templates is
 * expanded by BuildConfigurationsForTemplate into zero or more ConfigurationEntry values, which
 * are serialized into DefaultConfigurations and given positional indices in
 * DefaultConfigurationsOrdering. The per-OS/runtime dictionaries pick which configuration id is
 * the default for profiling, attaching and profiling tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configurations.Resources;
using JetBrains.Profiler.Resources;
using JetBrains.Profiler.Windows;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Profiler.Windows.Options;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Special;

namespace JetBrains.Profiler.Configurations
{
  /// <summary>
  /// Settings class: each public IIndexedEntry below is a separately stored, keyed collection under
  /// the common settings root, and each has a localized description resource.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), "ProfilingConfigurationsSettingDescription")]
  public class ConfigurationsStore
  {
    [SettingsIndexedEntry(typeof(Strings), "ConfigurationsTouchedOrCreatedByUserSettingDescription")]
    public IIndexedEntry<Guid, string> Configurations; // Serialized ConfigurationEntry

    /// <summary>
    /// Sparse on purpose: a configuration without an entry here is expected to fall back to its
    /// index in DefaultConfigurationsOrdering.
    /// </summary>
    [SettingsIndexedEntry(typeof(Strings), "ConfigurationOrderIndicesThatAreDifferentFromDefaultOnesSettingDescription")]
    public IIndexedEntry<Guid, int> ConfigurationsOrdering; // Configuration Id -> Sorting order

    [SettingsIndexedEntry(typeof(Strings), "SetOfRemovedDefaultConfigurationsSettingDescription")]
    public IIndexedEntry<Guid, bool> RemovedDefaultConfigurations; // Guids of removed default configurations

    /// <summary>
    /// The three selection entries share the OsAndRuntime key type with the matching
    /// DefaultSelected* dictionaries below, so a stored Guid and a default Guid can stand in for
    /// one another.
    /// </summary>
    [SettingsIndexedEntry(typeof(Strings), "LastUsedSelectedConfigurationForEachRuntimeStartProfileActionSettingDescription")]
    public IIndexedEntry<OsAndRuntime, Guid> SelectedProfileConfigurationIdV2; // Configuration Guid

    [SettingsIndexedEntry(typeof(Strings), "LastUsedSelectedConfigurationForEachRuntimeAttachProfilerSettingDescription")]
    public IIndexedEntry<OsAndRuntime, Guid> SelectedAttachConfigurationIdV2; // Configuration Guid

    [SettingsIndexedEntry(typeof(Strings), "LastUsedSelectedConfigurationForEachRuntimeProfileUnitTestsActionSettingDescription")]
    public IIndexedEntry<OsAndRuntime, Guid> SelectedProfileTestsConfigurationIdV2; // Configuration Guid

    /// <summary>
    /// Typed expression trees naming each entry, so callers can refer to a settings entry through
    /// the compiler rather than by a string name.
    /// </summary>
    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<Guid, string>>> ConfigurationsExpr = pc => pc.Configurations;

    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<Guid, int>>> ConfigurationsOrderingExpr = pc => pc.ConfigurationsOrdering;

    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<Guid, bool>>> RemovedDefaultConfigurationsExpr = pc => pc.RemovedDefaultConfigurations;

    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<OsAndRuntime, Guid>>> SelectedProfileConfigurationIdExpr = pc => pc.SelectedProfileConfigurationIdV2;

    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<OsAndRuntime, Guid>>> SelectedAttachConfigurationIdExpr = pc => pc.SelectedAttachConfigurationIdV2;

    public static readonly Expression<Func<ConfigurationsStore, IIndexedEntry<OsAndRuntime, Guid>>> SelectedProfileTestsConfigurationIdExpr = pc => pc.SelectedProfileTestsConfigurationIdV2;

    /// <summary>
    /// Fixed ids of built-in templates. A configuration built from a template by default reuses the
    /// template's id, so these strings also serve as configuration ids in the Default*
    /// dictionaries.
    /// </summary>
    private const string WinSamplingGuid = "770F9402-ABB1-4DDD-A7B6-85FC4C0F4E9E";
    private const string WinMonoTimelineGuid = "A05C7CE7-E5DE-4156-BE0A-37A49BB0D48F";
    private const string WinUnityTimelineGuid = "B9E401EF-23DA-4AB1-97E6-B512765AF8D1";
    private const string WinTimelineGuid = "0B184518-A231-4D7F-A90D-DAC092205D2B";
    private const string WinMemorySampledGuid = "2DDDEAF3-C9D4-4E5B-8F1D-D61E2CC81214";
    private const string WinMemoryFullGuid = "3384C39F-CFF4-4113-9523-C9535123F756";
    private const string UnixSamplingGuid = "2704F639-7A6D-4DC0-8931-351A3F933333";
    private const string UnixExperimentalSamplingGuid = "E480FF80-CAB3-464C-976D-EED82F8970AC";
    private const string UnixMonoTimelineGuid = "B2D7EFEC-69E9-46A4-93A6-5663058E48EA";
    private const string UnixUnityTimelineGuid = "E29C3915-BAA5-4B8A-9568-9FA63797242D";
    private const string UnixTimelineGuid = "DC424D80-91BA-4784-BE4B-30EF5F0CC119";
    private const string UnixMemoryFullGuid = "63B6A821-80A9-47C6-B4AB-9BDE5E4417C8";
    private const string UnixMemorySampledGuid = "3A8030E0-5B0F-4DF1-A30A-D3E471630EE4";
    private const string AndroidTimelineGuid = "7CD4AEE7-3952-4A5F-BF30-3AC0B1B34A15";
    private const string iOSTimelineGuid = "ECA6C436-71F2-470D-84D8-8304919818E0";
    private const string WinTimelineUnrealGuid = "02AECACA-11AC-441B-8607-E849B9AC8B59";

    /// <summary>
    /// Returns a new object on each call, so configurations built from it never share a
    /// TimelineInfo instance.
    /// </summary>
    private static TimelineInfo GetDefaultTimelineInfo() => new()
    {
      ProfileNative = true,
      EnableNativeAllocations = false,
      EnableSampleNativeAllocations = true,
      LoadPdb = true,
      AllowBackgroundLoadPdb = true
    };

    /// <summary>
    /// Starts from the base timeline defaults and then overrides three values: 8,000 samples per
    /// second, no debug output and no TPL. The Unity templates and the Unreal extra configuration
    /// use this variant.
    /// </summary>
    private static TimelineInfo GetDefaultTimelineGameDevInfo() => GetDefaultTimelineInfo().With(ti =>
    {
      ti.SamplesPerSec = 8_000;
      ti.EnableDebugOutput = false;
      ti.EnableTpl = false;
    });

    /// <summary>
    /// True only for the two sampled memory templates (Windows and Unix). The full memory templates
    /// return false.
    /// </summary>
    public static bool IsMemoryAttachTemplate(Guid templateId) => MemoryAttachTemplates.Contains(templateId);

    /// <summary>
    /// Templates listed here stay in Templates, so they can still be used to create configurations,
    /// but BuildConfigurationsForTemplate yields no built-in configuration for them.
    /// </summary>
    private static readonly HashSet<Guid> ourTemplatesWithoutDefaultConfigurations = new HashSet<Guid>
    {
      new Guid(UnixExperimentalSamplingGuid)
    };

    /// <summary>
    /// Extra built-in configurations attached to an existing template. Here the Windows timeline
    /// template gains an Unreal entry with its own configuration id and the game-dev timeline
    /// defaults.
    /// </summary>
    private static readonly List<ConfigurationEntry> ourExtraTemplates = new List<ConfigurationEntry>(1)
    {
      new ConfigurationEntry(
        new Guid(WinTimelineGuid),
        new Guid(WinTimelineUnrealGuid),
        UITexts.Configurations_TimelineUnreal,
        CreateProfileConfiguration(GetDefaultTimelineGameDevInfo))
    };

    /// <summary>
    /// Must be initialized before DefaultConfigurations further down, because static initializers
    /// run in text order and BuildConfigurationsForTemplate reads this dictionary. Grouping by
    /// template id lets one template carry several extras.
    /// </summary>
    private static readonly Dictionary<Guid, List<ConfigurationEntry>> ourExtraTemplatesDict = ourExtraTemplates.GroupBy(c => c.TemplateId.Id, c => c).ToDictionary(t => t.Key, t => t.ToList());

    /// <summary>
    /// Each entry pairs a template id, display name, icon, configuration type and a builder for its
    /// default IInfo. Ids must be unique, because a template's id becomes its default
    /// configuration's key in DefaultConfigurations.
    /// </summary>
    public static List<TemplateEntry> Templates = new List<TemplateEntry>
    {
      new TemplateEntry(
        WinSamplingGuid,
        UITexts.Configurations_Templates_Sampling,
        DotProfilerThemedIcons.ProfileSampling.Id,
        typeof(Profiler.Configurations.Windows.Sampling),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.Sampling
        }),
      new TemplateEntry(
        UnixSamplingGuid,
        UITexts.Configurations_Templates_Sampling,
        DotProfilerThemedIcons.ProfileSampling.Id,
        typeof(Unix.Sampling),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.Sampling,
          MeterKind = MeterKind.Full
        }),
      new TemplateEntry(
        UnixExperimentalSamplingGuid,
        UITexts.Configurations_Templates_ExperimentalSampling,
        DotProfilerThemedIcons.ProfileSamplingNet3.Id,
        typeof(Unix.SamplingExperimental),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.Sampling,
          MeterKind = MeterKind.Full,
          UseStackWalkAsyncOnUnixBeforeNetCore31 = true
        }),
      new TemplateEntry(
        "D60DD726-46AB-4804-A161-E74B649DF024",
        UITexts.Configurations_Templates_Tracing,
        DotProfilerThemedIcons.ProfileTracing.Id,
        typeof(Profiler.Configurations.Windows.Tracing),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.Tracing
        }),
      new TemplateEntry(
        "9BEED0A0-4B7B-4B40-9BB8-C56F30BD8561",
        UITexts.Configurations_Templates_Tracing,
        DotProfilerThemedIcons.ProfileTracing.Id,
        typeof(Unix.Tracing),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.Tracing,
          MeterKind = MeterKind.Full
        }),
      new TemplateEntry(
        "B1B41636-C7CB-4F93-8EDC-47F6755E6702",
        UITexts.Configurations_Templates_LineByLine,
        DotProfilerThemedIcons.ProfileLineByLine.Id,
        typeof(Profiler.Configurations.Windows.LineByLine),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.BytecodeInstrumentation
        }),
      new TemplateEntry(
        WinTimelineGuid,
        UITexts.Configurations_Templates_Timeline,
        DotProfilerThemedIcons.ProfileTimeline.Id,
        typeof(Profiler.Configurations.Windows.Timeline),
        infoBuilder: GetDefaultTimelineInfo),
      new TemplateEntry(
        WinMonoTimelineGuid,
        UITexts.Configurations_Templates_TimelineMono,
        DotProfilerThemedIcons.MonoTimeline.Id,
        typeof(Profiler.Configurations.Windows.MonoTimeline),
        infoBuilder: GetDefaultTimelineInfo),
      new TemplateEntry(
        UnixMonoTimelineGuid,
        UITexts.Configurations_Templates_TimelineMono,
        DotProfilerThemedIcons.MonoTimeline.Id,
        typeof(Unix.MonoTimeline),
        infoBuilder: GetDefaultTimelineInfo),
      new TemplateEntry(
        WinUnityTimelineGuid,
        UITexts.Configurations_Templates_TimelineUnity,
        DotProfilerThemedIcons.UnityTimeline.Id,
        typeof(Profiler.Configurations.Windows.UnityTimeline),
        infoBuilder: GetDefaultTimelineGameDevInfo),
      new TemplateEntry(
        UnixUnityTimelineGuid,
        UITexts.Configurations_Templates_TimelineUnity,
        DotProfilerThemedIcons.UnityTimeline.Id,
        typeof(Unix.UnityTimeline),
        infoBuilder: GetDefaultTimelineGameDevInfo),
      new TemplateEntry(
        UnixTimelineGuid,
        UITexts.Configurations_Templates_Timeline,
        DotProfilerThemedIcons.ProfileTimeline.Id,
        typeof(Unix.Timeline),
        infoBuilder: GetDefaultTimelineInfo),
      new TemplateEntry(
        "E852BD88-C690-427E-BE43-4F44A85661BF",
        UITexts.Configurations_Templates_LineByLine,
        DotProfilerThemedIcons.ProfileLineByLine.Id,
        typeof(Unix.LineByLine),
        infoBuilder: () => new PerformanceInfo
        {
          MeasureType = MeasureType.BytecodeInstrumentation,
          MeterKind = MeterKind.Full
        }),
      new TemplateEntry(
        WinMemoryFullGuid,
        UITexts.Configurations_Templates_MemoryFull,
        DotProfilerThemedIcons.ProfileMemory.Id,
        typeof(Profiler.Configurations.Windows.MemoryFull),
        infoBuilder: () => new MemoryInfo
        {
          CollectAllocations = Collect.Always
        }),
      new TemplateEntry(
        WinMemorySampledGuid,
        UITexts.Configurations_Templates_MemorySampled,
        DotProfilerThemedIcons.ProfileMemory.Id,
        typeof(Profiler.Configurations.Windows.MemorySampled),
        infoBuilder: () => new MemoryInfo
        {
          CollectAllocations = Collect.Sampling
        }),
      new TemplateEntry(
        UnixMemoryFullGuid,
        UITexts.Configurations_Templates_MemoryFull,
        DotProfilerThemedIcons.ProfileMemory.Id,
        typeof(Unix.MemoryFull),
        infoBuilder: () => new MemoryInfo
        {
          CollectAllocations = Collect.Always
        }),
      new TemplateEntry(
        UnixMemorySampledGuid,
        UITexts.Configurations_Templates_MemorySampled,
        DotProfilerThemedIcons.ProfileMemory.Id,
        typeof(Unix.MemorySampled),
        infoBuilder: () => new MemoryInfo
        {
          CollectAllocations = Collect.Sampling
        })
    };

    /// <summary>
    /// Computed once from Templates at type initialization. The 17 templates yield 16 defaults (the
    /// experimental Unix sampling one is skipped) plus the Unreal extra, giving 17 entries.
    /// ToDictionary throws on a repeated configuration id, so an extra must not reuse a template
    /// id.
    /// </summary>
    public static readonly Dictionary<Guid, string> DefaultConfigurations = Templates.SelectMany(BuildConfigurationsForTemplate).ToDictionary(e => e.ConfigurationId.Id, ConfigurationConverter.Serialize);

    /// <summary>
    /// Pair.Of is bound to Select's (item, index) overload, so each id maps to its position in the
    /// key sequence. With keys in insertion order, Windows sampling gets 0, Unix sampling 1,
    /// Windows timeline 5 and the Unreal extra right after it, 6.
    /// </summary>
    public static readonly Dictionary<Guid, int> DefaultConfigurationsOrdering = DefaultConfigurations.Keys.Select(Pair.Of).ToDictionary(p => p.First, p => p.Second);

    /// <summary>
    /// Default configuration per OS and runtime for starting a profiling session. Unreal appears
    /// only for Windows. .NET and .NET Framework on Linux and macOS both map to Unix sampling.
    /// </summary>
    public static readonly Dictionary<OsAndRuntime, Guid> DefaultSelectedProfileConfigurationId = new()
    {
      { new OsAndRuntime(Os.Windows, Runtime.Net), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Mono), Guid.Parse(WinMonoTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Unity), Guid.Parse(WinUnityTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Unreal), Guid.Parse(WinTimelineUnrealGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.NetFramework), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.Net), Guid.Parse(UnixSamplingGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.Mono), Guid.Parse(UnixMonoTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.Unity), Guid.Parse(UnixUnityTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.NetFramework), Guid.Parse(UnixSamplingGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.Net), Guid.Parse(UnixSamplingGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.Mono), Guid.Parse(UnixMonoTimelineGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.Unity), Guid.Parse(UnixUnityTimelineGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.NetFramework), Guid.Parse(UnixSamplingGuid) }
    };

    /// <summary>
    /// Attach defaults cover fewer keys than the profile defaults. Windows Mono and Unity map to
    /// the plain Windows timeline, and Linux/macOS have no Mono or Unity keys at all.
    /// </summary>
    public static readonly Dictionary<OsAndRuntime, Guid> DefaultSelectedAttachConfigurationId = new()
    {
      { new OsAndRuntime(Os.Windows, Runtime.Net), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Mono), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Unity), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.Unreal), Guid.Parse(WinTimelineUnrealGuid) },
      { new OsAndRuntime(Os.Windows, Runtime.NetFramework), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.Net), Guid.Parse(UnixTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.NetFramework), Guid.Parse(UnixTimelineGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.Net), Guid.Parse(UnixTimelineGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.NetFramework), Guid.Parse(UnixTimelineGuid) }
    };

    /// <summary>
    /// Holds only .NET Framework keys, so a lookup for any other runtime finds nothing here.
    /// </summary>
    public static readonly Dictionary<OsAndRuntime, Guid> DefaultSelectedProfileTestsConfigurationId = new()
    {
      { new OsAndRuntime(Os.Windows, Runtime.NetFramework), Guid.Parse(WinTimelineGuid) },
      { new OsAndRuntime(Os.Linux, Runtime.NetFramework), Guid.Parse(UnixTimelineGuid) },
      { new OsAndRuntime(Os.MacOS, Runtime.NetFramework), Guid.Parse(UnixTimelineGuid) }
    };

    /// <summary>
    /// Declared after DefaultConfigurations, which is fine: it is read only when
    /// IsMemoryAttachTemplate is called, after type initialization has finished.
    /// </summary>
    private static readonly HashSet<Guid> MemoryAttachTemplates = new()
    {
      Guid.Parse(WinMemorySampledGuid),
      Guid.Parse(UnixMemorySampledGuid)
    };

    /// <summary>
    /// Names the new configuration after the template and uses the caller's Guid as its
    /// configuration id.
    /// </summary>
    public static ConfigurationEntry CreateConfigurationFromTemplate([NotNull] TemplateEntry t, Guid configurationGuid) => CreateConfigurationFromTemplate(t, t.Name, configurationGuid);

    private static ConfigurationEntry CreateConfigurationFromTemplate([NotNull] TemplateEntry t, [NotNull] string configurationName, Guid configurationGuid)
    {
      // Runs the template's builder again on each call, so every configuration receives its own
      // IInfo object.
      var c = CreateProfileConfiguration(t.InfoBuilder);
      return new ConfigurationEntry(t.Id.Id, configurationGuid, configurationName, c);
    }

    /// <summary>
    /// Wraps an IInfo with a standalone argument, default core options and local host parameters.
    /// </summary>
    [NotNull]
    private static ProfileConfiguration CreateProfileConfiguration([NotNull] Func<IInfo> infoBuilder) =>
      new()
      {
        Info = infoBuilder(),
        Argument = new StandaloneArgument(),
        CoreOptions = new CoreOptions(),
        HostParameters = new LocalHostParameters()
      };

    /// <summary>
    /// Lazily yields the template's default configuration, whose id equals the template id,
    /// followed by any extras registered for that template. For the Windows timeline template that
    /// is two entries. For the experimental Unix sampling template it is none, since that template
    /// has no default and no extras.
    /// </summary>
    [NotNull]
    private static IEnumerable<ConfigurationEntry> BuildConfigurationsForTemplate([NotNull] TemplateEntry t)
    {
      var e = CreateConfigurationFromTemplate(t, t.Id.Id);

      // Skipping the default leaves the id free, so nothing from this template enters
      // DefaultConfigurations unless an extra is registered for it.
      if (!ourTemplatesWithoutDefaultConfigurations.Contains(t.Id.Id))
        yield return e;

      if (ourExtraTemplatesDict.TryGetValue(t.Id.Id, out var cs))
        foreach (var c in cs)
          yield return c;
    }
  }
}
