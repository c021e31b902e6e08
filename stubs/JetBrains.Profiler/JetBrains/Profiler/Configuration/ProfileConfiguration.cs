// Stands in for the profiler engine's full configuration of one profiling run.
using System.Xml;
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configuration.Options;
using Newtonsoft.Json;

namespace JetBrains.Profiler.Configuration;

public class ProfileConfiguration
{
  private static readonly JsonSerializerSettings ourCloneSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

  public IInfo Info { get; set; }
  public IArgument Argument { get; set; }
  public ICoreOptions CoreOptions { get; set; }
  public IHostParameters HostParameters { get; set; }
  public HostOptions HostOptions { get; set; }

  // A deep copy: the run's overrides never touch the user's saved configuration.
  public ProfileConfiguration Clone() =>
    JsonConvert.DeserializeObject<ProfileConfiguration>(JsonConvert.SerializeObject(this, ourCloneSettings), ourCloneSettings);

  /// <summary>Writes the whole configuration, with the kinds of its parts, as the text of the element.</summary>
  public void WriteToXml(XmlElement element) => element.InnerText = JsonConvert.SerializeObject(this, ourCloneSettings);

  /// <summary>Fills this configuration from an element written by <see cref="WriteToXml"/>.</summary>
  public void ReadFromXml(IHostManager hostManager, XmlElement element) => JsonConvert.PopulateObject(element.InnerText, this, ourCloneSettings);
}
