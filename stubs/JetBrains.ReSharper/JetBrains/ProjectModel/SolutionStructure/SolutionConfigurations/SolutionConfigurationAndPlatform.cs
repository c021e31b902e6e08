// Stands in for the project model's solution build configuration and platform, e.g. "Debug|x64".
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
