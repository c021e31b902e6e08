// Stands in for the IDE project model's solution configuration and platform, known by its id.
namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public interface ISolutionConfigurationAndPlatform
{
  string Uid { get; }
}
