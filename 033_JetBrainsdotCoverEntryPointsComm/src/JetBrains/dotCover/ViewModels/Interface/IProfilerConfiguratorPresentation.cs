// Lets the user create a coverage configuration or edit one.
using JetBrains.dotCover.Core.ProfilerConfigurator;

namespace JetBrains.dotCover.ViewModels.Interface
{
  public interface IProfilerConfiguratorPresentation
  {
    bool EditNewConfiguration(out CoverageConfiguration resultingConfiguration);

    bool EditExistingConfiguration(CoverageConfiguration sourceConfiguration, out CoverageConfiguration resultingConfiguration);
  }
}
