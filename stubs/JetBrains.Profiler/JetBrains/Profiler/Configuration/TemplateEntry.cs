// Stands in for the profiler engine's configuration template: a named starting point that builds fresh settings.
using System;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.UI.Icons;

namespace JetBrains.Profiler.Configuration;

public class TemplateEntry
{
  public TemplateEntry(string id, string name, IconId icon, Type markerType, Func<IInfo> infoBuilder)
  {
    Id = new TemplateId(Guid.Parse(id));
    Name = name;
    Icon = icon;
    MarkerType = markerType;
    InfoBuilder = infoBuilder;
  }

  public TemplateId Id { get; }

  public string Name { get; }

  public IconId Icon { get; }

  public Type MarkerType { get; }

  /// <summary>
  /// Builds a new settings object on each call.
  /// </summary>
  public Func<IInfo> InfoBuilder { get; }
}
