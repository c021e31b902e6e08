// Stands in for the host platform's attribute that makes a settings key field a dictionary-like entry.
using System;

namespace JetBrains.Application.Settings;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class SettingsIndexedEntryAttribute : Attribute
{
  public SettingsIndexedEntryAttribute(Type resourceType, string descriptionResourceName)
  {
    ResourceType = resourceType;
    DescriptionResourceName = descriptionResourceName;
  }

  public SettingsIndexedEntryAttribute(string description) => Description = description;

  public string? Description { get; }

  public Type ResourceType { get; }

  public string DescriptionResourceName { get; }
}
