// Marker type of the Linux and macOS tracing configuration template, named by its template entry in ConfigurationsStore.Templates.
namespace JetBrains.Profiler.Configurations.Unix;

public sealed class Tracing
{
}
