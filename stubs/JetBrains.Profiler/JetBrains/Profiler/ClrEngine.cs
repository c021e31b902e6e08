// Stands in for the profiler engine's kinds of .NET runtime a profiled process runs on.
namespace JetBrains.Profiler;

public enum ClrEngine
{
  None,
  Clr,
  CoreCLR,
  OpenCoreCLR,
  MonoRuntime
}
