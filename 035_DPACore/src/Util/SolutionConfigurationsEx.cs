/*
 * Converts between the Rider protocol's configuration-and-platform pair and the solution model's
 * configuration objects.
 */
using JetBrains.Annotations;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.Rider.Model;

namespace DPA.Core.Util
{
  public static class SolutionConfigurationsEx
  {
    public static string CreateSolutionConfigurationAndPlatform([CanBeNull] RdConfigurationAndPlatform configurationAndPlatform)
    {
      // A null pair maps to the Uid of MissingSolutionConfigurationAndPlatform.Instance rather
      // than to null.
      if (configurationAndPlatform != null)
      {
        ISolutionConfigurationAndPlatform solutionConfigurationAndPlatform = new SolutionConfigurationAndPlatform(configurationAndPlatform.Configuration, configurationAndPlatform.Platform);
        return solutionConfigurationAndPlatform.Uid;
      }
      return MissingSolutionConfigurationAndPlatform.Instance.Uid;
    }

    public static RdConfigurationAndPlatform CreateRdConfigurationAndPlatform([CanBeNull] ISolutionConfigurationAndPlatform configurationAndPlatform)
    {
      // Only SolutionConfigurationAndPlatform instances convert; null or any other implementation
      // gives null.
      if (configurationAndPlatform is SolutionConfigurationAndPlatform cfgAndPlatform)
      {
        return new RdConfigurationAndPlatform(cfgAndPlatform.Configuration, cfgAndPlatform.Platform);
      }

      return null;
    }
  }
}
