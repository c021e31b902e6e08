// Stands in for the host build script's writer of a product's third-party library list as an XML file.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using JetBrains.Util;
using JetBrains.Util.Storage;

namespace JetBrains.Application.Build.License;

public static class ThirdPartyUtils
{
  public static ImmutableFileItem RenderThirdPartyLibsFile(string product, RelativePath fileName, string xmlns,
    ThirdPartyLibrariesForProduct[] libraries, ILogger logger)
  {
    XNamespace ns = xmlns;
    var xml = new XElement(ns + "ThirdPartyLibraries", new XAttribute("Product", product),
      libraries.SelectMany(l => l.Libraries).Distinct().OrderBy(l => l).Select(l => new XElement(ns + "Library", new XAttribute("Name", l))));
    logger.Verbose($"Third-party libraries of {product}: {xml}");
    return ImmutableFileItem.CreateFromBytes(FileSystemPath.Parse(fileName.Path), Encoding.UTF8.GetBytes(xml.ToString()));
  }
}
