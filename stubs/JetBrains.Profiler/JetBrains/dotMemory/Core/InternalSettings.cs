// Stands in for the memory profiler's internal-mode settings, set from the command line.
namespace JetBrains.dotMemory.Core
{
  public sealed class InternalSettings(bool isInternal)
  {
    public static InternalSettings Current { get; set; } = new(false);

    public bool IsInternal { get; } = isInternal;
  }
}
