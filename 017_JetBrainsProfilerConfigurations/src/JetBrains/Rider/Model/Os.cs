// Protocol model enum of the operating system a profiled program runs on (part of the IDE's profiler model).
namespace JetBrains.Rider.Model;

public enum Os
{
  Windows,
  Linux,
  MacOS
}
