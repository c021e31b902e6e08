// Stands in for the host platform's attribute registering an options page.
using System;

namespace JetBrains.Application.UI.Options;

[AttributeUsage(AttributeTargets.Class)]
public class OptionsPageAttribute : Attribute
{
  public OptionsPageAttribute(string id, string name, Type? typeOfIcon)
  {
    Id = id;
    Name = name;
    TypeOfIcon = typeOfIcon;
  }

  public string Id { get; }

  public string Name { get; }

  public Type? TypeOfIcon { get; }

  public string? ParentId { get; set; }

  public double Sequence { get; set; }

  public string? HelpKeyword { get; set; }

  public Type? NameResourceType { get; set; }

  public string? NameResourceName { get; set; }
}
