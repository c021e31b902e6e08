// Stands in for the IDE's registration of a group of editor highlighter styles, shown together in the colour settings.
using System;

namespace JetBrains.TextControl.DocumentMarkup;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class RegisterHighlighterGroupAttribute : Attribute
{
  public RegisterHighlighterGroupAttribute(string id, string presentableName, HighlighterGroupPriority priority)
  {
    Id = id;
    PresentableName = presentableName;
    Priority = priority;
  }

  public string Id { get; }

  public string PresentableName { get; }

  public HighlighterGroupPriority Priority { get; }

  public Type? RiderNamesProviderType { get; set; }

  public Type? RiderPresentableNameResourceType { get; set; }

  public string? RiderPresentableNameResourceName { get; set; }
}
