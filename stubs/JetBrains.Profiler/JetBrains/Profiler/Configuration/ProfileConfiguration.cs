// Stands in for the profiler engine's full configuration of one profiling run.
using System.Xml;
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configuration.Options;
using Newtonsoft.Json;

namespace JetBrains.Profiler.Configuration;

public class ProfileConfiguration
{
  // Auto keeps the concrete type of each interface-typed member, so a read-back configuration is
  // of the same kind (memory, performance, ...).
  private static readonly JsonSerializerSettings ourXmlTextSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

  public IInfo Info { get; set; }

  public IArgument Argument { get; set; }

  public ICoreOptions CoreOptions { get; set; }

  public IHostParameters HostParameters { get; set; }

  /// <summary>Writes the whole configuration as the text of the element.</summary>
  public void WriteToXml(XmlElement element) => element.InnerText = JsonConvert.SerializeObject(this, ourXmlTextSettings);

  /// <summary>Fills this configuration from an element written by <see cref="WriteToXml"/>.</summary>
  public void ReadFromXml(IHostManager hostManager, XmlElement element) =>
    JsonConvert.PopulateObject(element.InnerText, this, ourXmlTextSettings);
}
