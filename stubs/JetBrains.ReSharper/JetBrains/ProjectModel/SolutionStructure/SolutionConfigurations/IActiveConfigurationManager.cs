// Stands in for the IDE project model's holder of the solution's active configuration and platform.
using JetBrains.Collections.Viewable;

namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public interface IActiveConfigurationManager
{
  IViewableProperty<ISolutionConfigurationAndPlatform> ActiveConfigurationAndPlatform { get; }
}
