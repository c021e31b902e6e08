// Stands in for the IDE's registration of a highlighting type with a fixed severity and group.
using System;

namespace JetBrains.ReSharper.Feature.Services.Daemon;

[AttributeUsage(AttributeTargets.Class)]
public sealed class StaticSeverityHighlightingAttribute : Attribute
{
  public StaticSeverityHighlightingAttribute(Severity severity, Type group)
  {
    Severity = severity;
    Group = group;
  }

  public Severity Severity { get; }

  public Type Group { get; }

  public OverlapResolveKind OverlapResolve { get; set; }

  public string? AttributeId { get; set; }

  public string? ToolTipFormatString { get; set; }
}
