// Stands in for the project model's solution build configuration and platform: its unique id.
namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public interface ISolutionConfigurationAndPlatform
{
  string Uid { get; }
}
