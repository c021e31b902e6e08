// Stands in for the project model's placeholder of a solution without build configurations.
namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public sealed class MissingSolutionConfigurationAndPlatform : ISolutionConfigurationAndPlatform
{
  public static MissingSolutionConfigurationAndPlatform Instance { get; } = new();

  public string Uid => "";
}
