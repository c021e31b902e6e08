// Accessor of this part's string resources (Strings.resx beside it), which its settings name for their descriptions.
using System.Resources;

namespace JetBrains.Profiler.Configurations.Resources;

/// <summary>
/// Gives the settings' description texts by name. Each property looks up the resource whose key is
/// the property's own name, so renaming a property without renaming its resource entry breaks the
/// lookup.
/// </summary>
public static class Strings
{
  /// <summary>
  /// Built on the first use of ResourceManager and reused after that.
  /// </summary>
  private static ResourceManager? ourResourceManager;

  /// <summary>
  /// Resources are looked up under this class's full name in its own assembly, so the embedded
  /// resource must be named after this type.
  /// </summary>
  public static ResourceManager ResourceManager => ourResourceManager ??= new ResourceManager(typeof(Strings).FullName!, typeof(Strings).Assembly);

  /// <summary>
  /// The ! only silences the nullable warning: a key that is missing still gives null at run time.
  /// </summary>
  public static string ProfilingConfigurationsSettingDescription => ResourceManager.GetString(nameof(ProfilingConfigurationsSettingDescription))!;

  public static string ConfigurationsTouchedOrCreatedByUserSettingDescription => ResourceManager.GetString(nameof(ConfigurationsTouchedOrCreatedByUserSettingDescription))!;

  public static string ConfigurationOrderIndicesThatAreDifferentFromDefaultOnesSettingDescription => ResourceManager.GetString(nameof(ConfigurationOrderIndicesThatAreDifferentFromDefaultOnesSettingDescription))!;

  public static string SetOfRemovedDefaultConfigurationsSettingDescription => ResourceManager.GetString(nameof(SetOfRemovedDefaultConfigurationsSettingDescription))!;

  public static string LastUsedSelectedConfigurationForEachRuntimeStartProfileActionSettingDescription => ResourceManager.GetString(nameof(LastUsedSelectedConfigurationForEachRuntimeStartProfileActionSettingDescription))!;

  public static string LastUsedSelectedConfigurationForEachRuntimeAttachProfilerSettingDescription => ResourceManager.GetString(nameof(LastUsedSelectedConfigurationForEachRuntimeAttachProfilerSettingDescription))!;

  public static string LastUsedSelectedConfigurationForEachRuntimeProfileUnitTestsActionSettingDescription => ResourceManager.GetString(nameof(LastUsedSelectedConfigurationForEachRuntimeProfileUnitTestsActionSettingDescription))!;
}
