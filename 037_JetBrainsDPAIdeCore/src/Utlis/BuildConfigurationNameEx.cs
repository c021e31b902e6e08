/*
 * Formats a solution configuration and platform pair as "Configuration | Platform" for display,
 * with a fixed fallback label when the pair is missing or of another kind.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using JetBrains.Annotations;
    using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
    using JetBrains.Rider.Model;

    public static class BuildConfigurationNameEx
    {
        public static string CreateName([CanBeNull] this RdConfigurationAndPlatform configurationAndPlatform)
        {
            if (configurationAndPlatform == null)
                return "Unknown configuration";

            return configurationAndPlatform.Configuration + " | " + configurationAndPlatform.Platform;
        }

        public static string CreateName(this ISolutionConfigurationAndPlatform configurationAndPlatform)
        {
            // Only the concrete SolutionConfigurationAndPlatform is formatted; null or any other
            // implementation of the interface fails the pattern match and gets the fallback label.
            if (configurationAndPlatform is SolutionConfigurationAndPlatform configuration)
                return configuration.Configuration + " | " + configuration.Platform;

            return "Unknown configuration";
        }
    }
}
