// Stands in for the profiler libraries' reader of a stream section's content: values one after another, unaligned.
namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public interface IStreamContentReader
  {
    long CurrentPosition { get; }
    long Length { get; }
    bool HasDataToRead { get; }

    T ReadUnaligned<T>() where T : unmanaged;
    byte ReadByte();
    uint ReadUInt();
    uint ReadUInt32();
    ulong ReadUInt64();
    double ReadDouble();
    string ReadAnsiStringUntilNullOrEnd(int maxSize);
    string ReadUnicodeStringUntilNullOrEnd(int maxSize);
  }
}
