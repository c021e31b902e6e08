// Stands in for the profiler engine's questions about what kind of application a configuration profiles.
using JetBrains.Profiler.Windows.Argument;

namespace JetBrains.Profiler.Configuration;

public static class ProfileConfigurationEx
{
  public static bool IsWeb(this ProfileConfiguration configuration) => configuration.Argument is IISArgument or IISExpressArgument;

  public static bool IsCoreClr(this ProfileConfiguration configuration) => configuration.Argument is CoreClrArgument;

  public static bool IsUnity(this ProfileConfiguration configuration) => configuration.Argument is UnityArgument;

  public static bool IsMono(this ProfileConfiguration configuration) => configuration.Argument is MonoArgument;
}
