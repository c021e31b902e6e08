// Stands in for the profiler libraries' metadata-reading namespace, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.Debugger.Local.MetadataReading
{
  public static class DotTraceFeaturesDebuggerLocalMetadataReadingNamespace
  {
  }
}
