// Stands in for the host platform's attribute that makes a class a settings key under a parent key.
using System;

namespace JetBrains.Application.Settings;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SettingsKeyAttribute : Attribute
{
  public SettingsKeyAttribute(Type parent, string description) : this(parent, null, description)
  {
  }

  public SettingsKeyAttribute(Type parent, Type resourceType, string descriptionResourceName)
  {
    Parent = parent;
    ResourceType = resourceType;
    DescriptionResourceName = descriptionResourceName;
  }

  public Type Parent { get; }

  public Type ResourceType { get; }

  public string DescriptionResourceName { get; }
}
