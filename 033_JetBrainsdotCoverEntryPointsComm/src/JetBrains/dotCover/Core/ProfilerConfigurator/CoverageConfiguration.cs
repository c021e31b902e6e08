// A coverage configuration the configurator dialogs create or edit.
namespace JetBrains.dotCover.Core.ProfilerConfigurator
{
  public class CoverageConfiguration
  {
  }
}
