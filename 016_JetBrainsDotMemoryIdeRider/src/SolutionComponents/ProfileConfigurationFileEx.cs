using System.Xml;
using JetBrains.Profiler.Configuration;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
  public static class ProfileConfigurationFileEx
  {
    /// <summary>
    /// Writes the configuration under a single Configuration root element into a new temporary file, the form the
    /// profiler process reads back.
    /// </summary>
    public static FileSystemPath CreateProfileConfigurationFile(this ProfileConfiguration configuration)
    {
      var file = FileSystemDefinition.CreateTemporaryFile(null, ".bin", "", null);
      var document = new XmlDocument();
      var element = document.CreateElement("Configuration");
      document.AppendChild(element);
      configuration.WriteToXml(element);
      document.Save(file.FullPath);
      return file;
    }
  }
}
