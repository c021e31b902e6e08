// Stand-in for the platform's logging configuration read from XML; the default one.
namespace JetBrains.Util.Logging
{
  public sealed class XmlLogConfigModel
  {
  }
}
