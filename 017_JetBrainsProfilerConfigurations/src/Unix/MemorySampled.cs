// Marker type of the Linux and macOS sampled memory configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Unix;

public sealed class MemorySampled
{
}
