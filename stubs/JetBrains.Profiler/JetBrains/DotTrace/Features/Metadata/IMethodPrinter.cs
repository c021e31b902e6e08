// Stands in for the profiler libraries' printer of method names.
namespace JetBrains.DotTrace.Features.Metadata;

public interface IMethodPrinter
{
}
