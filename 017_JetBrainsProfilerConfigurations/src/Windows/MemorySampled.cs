// Marker type of the Windows sampled memory configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Windows;

public sealed class MemorySampled
{
}
