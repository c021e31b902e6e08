// Stands in for the profiler engine's user interface texts.

namespace JetBrains.Profiler.Resources;

public static class UITexts
{
  public static string Configurations_Templates_Sampling => "Sampling";

  public static string Configurations_Templates_ExperimentalSampling => "Sampling (experimental)";

  public static string Configurations_Templates_Tracing => "Tracing";

  public static string Configurations_Templates_LineByLine => "Line-by-line";

  public static string Configurations_Templates_Timeline => "Timeline";

  public static string Configurations_Templates_TimelineMono => "Timeline (Mono)";

  public static string Configurations_Templates_TimelineUnity => "Timeline (Unity)";

  public static string Configurations_Templates_MemoryFull => "Memory (full)";

  public static string Configurations_Templates_MemorySampled => "Memory (sampled)";

  public static string Configurations_TimelineUnreal => "Timeline (Unreal)";
}
