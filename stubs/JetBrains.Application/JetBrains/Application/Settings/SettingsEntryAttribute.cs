// Stands in for the host platform's attribute of a settings key member: its default value and description.
using System;

namespace JetBrains.Application.Settings;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class SettingsEntryAttribute : Attribute
{
  public SettingsEntryAttribute(object defaultValue, Type resourceType, string descriptionResourceName)
  {
    DefaultValue = defaultValue;
    ResourceType = resourceType;
    DescriptionResourceName = descriptionResourceName;
  }

  public object DefaultValue { get; }

  public Type ResourceType { get; }

  public string DescriptionResourceName { get; }
}
