// Stands in for the IDE project model's solution configuration and platform (e.g. Debug|Any CPU).
namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;

public sealed class SolutionConfigurationAndPlatform : ISolutionConfigurationAndPlatform
{
  public SolutionConfigurationAndPlatform(string configuration, string platform)
  {
    Configuration = configuration;
    Platform = platform;
  }

  public string Configuration { get; }

  public string Platform { get; }

  public string Uid => $"{Configuration}|{Platform}";
}
