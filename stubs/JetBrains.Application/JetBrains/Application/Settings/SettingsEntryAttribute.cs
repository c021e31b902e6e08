// Stands in for the host platform's attribute that gives a settings key entry its default value.
using System;

namespace JetBrains.Application.Settings;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class SettingsEntryAttribute : Attribute
{
  public SettingsEntryAttribute(object defaultValue, string description)
  {
    DefaultValue = defaultValue;
    Description = description;
  }

  public SettingsEntryAttribute(object defaultValue, Type resourceType, string descriptionResourceName) : this(defaultValue, descriptionResourceName)
  {
  }

  public object DefaultValue { get; }
  public string Description { get; }
}
