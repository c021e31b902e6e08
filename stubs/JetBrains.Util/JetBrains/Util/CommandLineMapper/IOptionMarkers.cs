// Stand-in for the platform's option key markers of a command-line style.
namespace JetBrains.Util.CommandLineMapper
{
  public interface IOptionMarkers
  {
  }
}
