// Protocol model enum of the runtime a profiled program runs on (part of the IDE's profiler model).
namespace JetBrains.Rider.Model;

public enum Runtime
{
  Net,
  NetFramework,
  Mono,
  Unity,
  Unreal
}
