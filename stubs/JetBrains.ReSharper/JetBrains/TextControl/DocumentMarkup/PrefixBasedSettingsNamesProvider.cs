// Stands in for the IDE's naming of a highlighter group's colour settings by a prefix.
namespace JetBrains.TextControl.DocumentMarkup;

public class PrefixBasedSettingsNamesProvider
{
  public PrefixBasedSettingsNamesProvider(string groupName, string prefix)
  {
    GroupName = groupName;
    Prefix = prefix;
  }

  public string GroupName { get; }

  public string Prefix { get; }

  public string GetSettingsName(string attributeId) => $"{Prefix}_{attributeId}";
}
