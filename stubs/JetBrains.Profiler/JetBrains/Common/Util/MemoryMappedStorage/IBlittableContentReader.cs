// Stands in for the profiler libraries' reader of one blittable element's bytes.
namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public interface IBlittableContentReader
  {
    int ReadInt32();
  }
}
