// Stands in for the profiler engine's saved configuration: a named profile configuration made from a template.
using System;

namespace JetBrains.Profiler.Configuration;

public class ConfigurationEntry
{
  public ConfigurationEntry(Guid templateId, Guid configurationId, string name, ProfileConfiguration configuration)
  {
    TemplateId = new TemplateId(templateId);
    ConfigurationId = new ConfigurationId(configurationId);
    Name = name;
    Configuration = configuration;
  }

  public TemplateId TemplateId { get; }

  public ConfigurationId ConfigurationId { get; }

  public string Name { get; }

  public ProfileConfiguration Configuration { get; }
}
