// Stands in for the IDE project model's placeholder for a solution without configurations.
namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public sealed class MissingSolutionConfigurationAndPlatform : ISolutionConfigurationAndPlatform
{
  public static readonly MissingSolutionConfigurationAndPlatform Instance = new();

  public string Uid => "<Missing>";
}
