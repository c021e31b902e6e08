// Stands in for the profiler libraries' storage format: after the file's header, chunks of
// (section index, type, version, length, bytes) appended as sections are written; a reader scans the chunks.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace JetBrains.Common.MemoryMappedStorage
{
  internal sealed class FileSectionStorage : IMemoryMappedStorage, ISectionsContainer
  {
    private const int HeaderSize = 6, ChunkHeaderSize = 16;

    private readonly SafeFileHandle myHandle;
    // By index; a section another storage created shows up with its first chunk (a null until then).
    private readonly List<SectionChunks> mySections = new();
    private long myScanned = HeaderSize;

    public FileSectionStorage(SafeFileHandle handle) => myHandle = handle;

    public IMemoryMappedSection CreateSection(Lifetime lifetime, int type, int version)
    {
      lock (mySections)
      {
        Scan();
        mySections.Add(new SectionChunks(type, version));
        return new Section(this, mySections.Count - 1, type, version);
      }
    }

    public IEnumerator<ISectionHeader> LoadSections(Lifetime lifetime)
    {
      int count;
      lock (mySections)
      {
        Scan();
        count = mySections.Count;
      }
      for (var i = 0; i < count; i++)
        if (mySections[i] != null)
          yield return new Section(this, i, mySections[i].Type, mySections[i].Version);
    }

    private void Append(int index, int type, int version, ReadOnlySpan<byte> data)
    {
      lock (mySections)
      {
        Scan();
        var chunk = new byte[ChunkHeaderSize + data.Length];
        BinaryPrimitives.WriteInt32LittleEndian(chunk, index);
        BinaryPrimitives.WriteInt32LittleEndian(chunk.AsSpan(4), type);
        BinaryPrimitives.WriteInt32LittleEndian(chunk.AsSpan(8), version);
        BinaryPrimitives.WriteInt32LittleEndian(chunk.AsSpan(12), data.Length);
        data.CopyTo(chunk.AsSpan(ChunkHeaderSize));
        RandomAccess.Write(myHandle, chunk, myScanned);
        RandomAccess.FlushToDisk(myHandle);
        Scan();
      }
    }

    // Reads the chunks written since the last scan, by this or another storage over the same file.
    private void Scan()
    {
      var length = RandomAccess.GetLength(myHandle);
      Span<byte> header = stackalloc byte[ChunkHeaderSize];
      while (myScanned + ChunkHeaderSize <= length)
      {
        RandomAccess.Read(myHandle, header, myScanned);
        var index = BinaryPrimitives.ReadInt32LittleEndian(header);
        var size = BinaryPrimitives.ReadInt32LittleEndian(header.Slice(12));
        if (myScanned + ChunkHeaderSize + size > length)
          break;
        while (mySections.Count <= index)
          mySections.Add(null);
        mySections[index] ??= new SectionChunks(BinaryPrimitives.ReadInt32LittleEndian(header.Slice(4)), BinaryPrimitives.ReadInt32LittleEndian(header.Slice(8)));
        mySections[index].Chunks.Add((myScanned + ChunkHeaderSize, size));
        myScanned += ChunkHeaderSize + size;
      }
    }

    private sealed record SectionChunks(int Type, int Version)
    {
      public readonly List<(long Offset, int Length)> Chunks = new();
    }

    private sealed class Section : IMemoryMappedSection, ISectionHeader, IMemoryMappedSectionData
    {
      private readonly FileSectionStorage myStorage;
      private readonly int myIndex;

      public Section(FileSectionStorage storage, int index, int type, int version)
      {
        myStorage = storage;
        myIndex = index;
        Type = type;
        Version = version;
      }

      public int Type { get; }
      public int Version { get; }

      public IMemoryMappedSection CreateSection(Lifetime lifetime) => this;

      public IMemoryMappedSectionData LoadSectionData(Lifetime lifetime) => ReadyPosition == 0 ? null : this;

      public void Write(ReadOnlySpan<byte> data) => myStorage.Append(myIndex, Type, Version, data);

      public long ReadyPosition
      {
        get
        {
          lock (myStorage.mySections)
          {
            myStorage.Scan();
            long total = 0;
            foreach (var chunk in myStorage.mySections[myIndex].Chunks)
              total += chunk.Length;
            return total;
          }
        }
      }

      public bool TryRead(long position, Span<byte> buffer)
      {
        lock (myStorage.mySections)
        {
          myStorage.Scan();
          var done = 0;
          long start = 0;
          foreach (var (offset, length) in myStorage.mySections[myIndex].Chunks)
          {
            if (done == buffer.Length)
              break;
            var from = position + done - start;
            if (from < length)
            {
              var take = (int) Math.Min(length - from, buffer.Length - done);
              RandomAccess.Read(myStorage.myHandle, buffer.Slice(done, take), offset + from);
              done += take;
            }
            start += length;
          }
          return done == buffer.Length;
        }
      }
    }
  }
}
