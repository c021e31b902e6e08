// Stands in for the memory profiler's factory of the filter over snapshots that its lists show.
namespace JetBrains.dotMemory.Model.Interface
{
  public interface ISnapshotFilterFactory
  {
  }
}
