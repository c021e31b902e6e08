// Stands in for the profiler libraries' enumerator of a growing section's records: MoveNext picks up records written since.
namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public interface IStreamingSectionEnumerator<out T>
  {
    bool MoveNext();
    T Current { get; }
    bool HasCurrent { get; }
  }
}
