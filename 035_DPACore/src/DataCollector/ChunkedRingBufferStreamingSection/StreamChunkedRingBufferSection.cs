/*
 * Reads a byte stream sequentially out of a memory-mapped chunked ring buffer whose write offset
 * is advanced elsewhere. The section holds a header (block size plus shared virtual read and write
 * offsets), an index section that chains data blocks, and a data section. A virtual offset is a
 * position in the logical stream: the reader maps one block-sized view at a time and follows the
 * index from block to block. Each read checks that enough bytes have been written, copies from the
 * current view, and then advances. At the end of a view it remaps and publishes its read offset to
 * the header. Reads never wait; they throw if data is missing, so callers test HasDataToRead
 * first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Memory;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection
{
  public sealed class StreamChunkedRingBufferSection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<StreamChunkedRingBufferSection>();

    [NotNull] private readonly IReadonlyMemoryMappedSectionData mySectionData;
    /// <summary>
    /// Each Next() on myCurrentViewLifetime ends the previous view's lifetime, so only the current
    /// view stays mapped.
    /// </summary>
    [NotNull] private IReadonlyMemoryMappedView myCurrentView;
    [NotNull] private readonly SequentialLifetimes myCurrentViewLifetime;

    /// <summary>
    /// Both offsets are byte positions inside myCurrentView; the end offset is where the current
    /// block, or a shorter view, stops.
    /// </summary>
    private int myCurrentViewReadOffset;
    private int myCurrentViewEndOffset;
    /// <summary>
    /// The write offset is refreshed from the header only when the cached one looks used up. The
    /// read offset is the reader's own position and reaches the header only on view changes.
    /// </summary>
    private long myCachedVirtualReadOffset;
    private long myCachedVirtualWriteOffset;
    private readonly int myBlockSize;
    private readonly ChunkedRingBufferSectionHeader myChunkedRingBufferSectionHeader;
    private readonly Int32Section myIndexSection;

    /// <summary>
    /// The data block the current view lies in; the next block is found through
    /// myIndexSection[myReadBlock].
    /// </summary>
    private int myReadBlock;

    public StreamChunkedRingBufferSection(Lifetime lifetime, [NotNull] IMemoryMappedSection section)
    {
      if (section == null) throw new ArgumentNullException(nameof(section));
      GetInnerSections(lifetime, section, out myIndexSection, out mySectionData);

      myChunkedRingBufferSectionHeader = new ChunkedRingBufferSectionHeader(lifetime, section);
      myBlockSize = myChunkedRingBufferSectionHeader.BlockSize;
      myCurrentViewLifetime = new SequentialLifetimes(lifetime);

      // Reading starts at virtual offset 0 in block 0. Both cached offsets start at zero, so the
      // first HasDataToRead or CheckDataReady loads the write offset from the header.
      myReadBlock = 0;
      myCurrentView = mySectionData.MapView(myCurrentViewLifetime.Next(), 0, myBlockSize);
      myCurrentViewReadOffset = 0;
      myCurrentViewEndOffset = Math.Min((int)myCurrentView.Size, myBlockSize);
      lifetime.OnTermination(() => ourLogger.Verbose($"VirtualReadOffset: {myCachedVirtualReadOffset} VirtualReadOffset:{SharedVirtualWriteOffset} blockSize: {myBlockSize} blockCount: {myIndexSection.CurrentCount}"));
    }

    /// <summary>
    /// Unrecognised section types are skipped, and a type that appears twice keeps its last
    /// section.
    /// </summary>
    private void GetInnerSections(Lifetime lifetime,  IMemoryMappedSection section, out Int32Section indexSection, out IReadonlyMemoryMappedSectionData sectionData)
    {
      indexSection = null;
      sectionData = null;

      // The temporary lifetime covers only the enumeration. The inner sections are created on the
      // outer lifetime, so they outlive this method.
      using (var definition = new LifetimeDefinition())
      {
        var sectionEnumerator = section.LoadSections(definition.Lifetime);
        while (sectionEnumerator.MoveNext())
        {
          switch ((ChunkedRingBufferSectionType)sectionEnumerator.Current.Type)
          {
            case ChunkedRingBufferSectionType.Index:
              indexSection = new Int32Section(lifetime, sectionEnumerator.Current.CreateSection(lifetime));
              break;
            case ChunkedRingBufferSectionType.Data:
              sectionData = sectionEnumerator.Current.CreateSection(lifetime).LoadSectionData(lifetime) ?? throw new ApplicationException();
              break;
          }
        }
      }
    }

    #region VirtualOffsetSynchronization
    /// <summary>
    /// Answers from the cache when possible and touches the shared header only when the cached
    /// written bytes are exhausted.
    /// </summary>
    public bool HasDataToRead
    {
      get
      {
        if (myCachedVirtualReadOffset < myCachedVirtualWriteOffset) return true;

        myCachedVirtualWriteOffset = SharedVirtualWriteOffset;
        return myCachedVirtualReadOffset < myCachedVirtualWriteOffset;
      }
    }

    private long SharedVirtualReadOffset => myChunkedRingBufferSectionHeader.VirtualReadOffset;
    public long SharedVirtualWriteOffset => myChunkedRingBufferSectionHeader.VirtualWriteOffset;
    #endregion

    #region ReadMethods
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ReadBoolean()
    {
      unsafe
      {
        // Any nonzero byte reads as true.
        return Convert.ToBoolean(ReadByte());
      }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe byte ReadByte()
    {
      CheckDataReady(1);
      // One byte cannot straddle views, because MoveVirtualReadOffset remaps as soon as the
      // current view is used up.
      var readValue = Unsafe.ReadUnaligned<byte>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
      MoveVirtualReadOffset(1);
      return readValue;
    }

    public byte[] ReadBytes(int count)
    {
      if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));

      if (count == 0) return EmptyArray<byte>.Instance;
      var buffer = new byte[count];

      Read(buffer, 0, count);
      return buffer;
    }

    public unsafe void ReadArray<T>(T[] buffer, int count) where T : unmanaged
    {
      // The whole byte total is checked once up front, so the loop below only ever splits at view
      // boundaries.
      if (buffer.Length < count) throw new ArgumentOutOfRangeException(nameof(buffer));

      if (count == 0) return;
      var unmanagedSize = sizeof(T);
      CheckDataReady(unmanagedSize * count);

      var offset = 0;
      var bytesToRead = unmanagedSize * count;

      while (bytesToRead > 0)
      {
        // For example, three ints (12 bytes) with 5 bytes left in the view copy 5 bytes, remap,
        // then copy 7.
        var toRead = (int)Math.Min(CurrentViewCanReadBytes, bytesToRead);
        // The buffer is pinned anew on each pass because MoveVirtualReadOffset may remap between
        // passes.
        fixed (T* destPtr = buffer)
        {
          MemoryUtil.CopyMemoryNormal(CurrentViewReadPtr.ToPointer(), (byte*)destPtr + offset, (uint)toRead);
        }

        MoveVirtualReadOffset(toRead);
        offset += toRead;
        bytesToRead -= toRead;
      }
    }

    public void Read(byte[] buffer, int offset, int count)
    {
      if (buffer.Length < offset + count) throw new ArgumentOutOfRangeException(nameof(buffer));

      // This throws before any byte is copied, so a failed read leaves the read position
      // unchanged.
      CheckDataReady(count);

      var destOffset = offset;
      var bytesToRead = count;

      while (bytesToRead > 0)
      {
        var toRead = (int)Math.Min(CurrentViewCanReadBytes, bytesToRead);
        Marshal.Copy(CurrentViewReadPtr, buffer, destOffset, toRead);

        MoveVirtualReadOffset(toRead);
        destOffset += toRead;
        bytesToRead -= toRead;
      }
    }

    /// <summary>
    /// Slow path for a value that straddles two views: bytes are copied one at a time, and the view
    /// moves between chunks.
    /// </summary>
    private unsafe void ReadToPtr(byte* destPtr, int count)
    {
      var bytesToRead = count;

      while (bytesToRead > 0)
      {
        var toRead = (int)Math.Min(CurrentViewCanReadBytes, bytesToRead);
        var currentPtr = (byte*)CurrentViewReadPtr.ToPointer();
        for (var i = 0; i < toRead; i++)
        {
          *destPtr++ = currentPtr[i];
        }

        MoveVirtualReadOffset(toRead);
        bytesToRead -= toRead;
      }
    }

    public string ReadUtf8String(ref byte[] bytesCache, ref char[] charsCache)
    {
      // Strings are stored as a 32-bit byte length followed by that many UTF-8 bytes.
      var bytesToRead = (int)ReadUInt32();
      if (bytesCache.Length < bytesToRead)
        bytesCache = new byte[bytesToRead];
      // UTF-8 never decodes to more UTF-16 chars than it has bytes, so a char cache sized to the
      // byte count suffices. The caches only grow and are handed back for reuse.
      if (charsCache.Length < bytesToRead)
        charsCache = new char[bytesToRead];

      Read(bytesCache, 0, bytesToRead);
      var charCount = Encoding.UTF8.GetChars(bytesCache, 0, bytesToRead, charsCache, 0);

      return new string(charsCache, 0, charCount);
    }

    public string ReadUtf8String()
    {
      var bytesToRead = (int)ReadUInt32();
      // This overload allocates a new byte array per string; a length of 0 yields an empty string.
      return Encoding.UTF8.GetString(ReadBytes(bytesToRead));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe T ReadUnaligned<T>(int size)where T : unmanaged
    {
      CheckDataReady(size);

      T readValue;
      // The fast path reads in place when the whole value lies in the current view. Otherwise,
      // with 4 bytes needed and 2 left, ReadToPtr copies 2 bytes, the view moves, and it copies 2
      // more.
      if (CurrentViewCanReadBytes >= size)
      {
        readValue = Unsafe.ReadUnaligned<T>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(size);
      }
      else
      {
        ReadToPtr((byte*)&readValue, size);
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe short ReadInt16()
    {
      // The remaining fixed-size readers follow the same fast-path and straddle pattern as
      // ReadUnaligned.
      CheckDataReady(sizeof(short));

      short readValue;
      if (CurrentViewCanReadBytes >= sizeof(short))
      {
        readValue = Unsafe.ReadUnaligned<short>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(sizeof(short));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(short));
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ushort ReadUInt16()
    {
      return (ushort) ReadInt16();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe int ReadInt32()
    {
      CheckDataReady(sizeof(int));

      int readValue;
      if (CurrentViewCanReadBytes >= sizeof(int))
      {
        readValue = Unsafe.ReadUnaligned<int>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(sizeof(int));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(int));
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint ReadUInt32()
    {
      return (uint)ReadInt32();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe long ReadInt64()
    {
      CheckDataReady(sizeof(long));

      long readValue;
      if (CurrentViewCanReadBytes >= sizeof(long))
      {
        readValue = Unsafe.ReadUnaligned<long>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(sizeof(long));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(long));
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ulong ReadUInt64()
    {
      return (ulong) ReadInt64();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe float ReadFloat()
    {
      CheckDataReady(sizeof(float));

      float readValue;
      if (CurrentViewCanReadBytes >= sizeof(float))
      {
        readValue = Unsafe.ReadUnaligned<float>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(sizeof(float));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(float));
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe double ReadDouble()
    {
      CheckDataReady(sizeof(double));

      double readValue;
      if (CurrentViewCanReadBytes >= sizeof(double))
      {
        readValue = Unsafe.ReadUnaligned<double>((myCurrentView.MappedPointer + myCurrentViewReadOffset).ToPointer());
        MoveVirtualReadOffset(sizeof(double));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(double));
      }

      return readValue;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public unsafe Guid ReadGuid()
    {
      CheckDataReady(sizeof(Guid));

      Guid readValue;
      if (CurrentViewCanReadBytes >= sizeof(Guid))
      {
        // On the fast path the 16 bytes are marshalled as a structure rather than read unaligned.
        readValue = Marshal.PtrToStructure<Guid>(CurrentViewReadPtr);
        MoveVirtualReadOffset(sizeof(Guid));
      }
      else
      {
        ReadToPtr((byte*)&readValue, sizeof(Guid));
      }

      return readValue;
    }
    #endregion

    #region ReadWriteMethods

    /// <summary>
    /// This is the smaller of the bytes left in the mapped view and the bytes written but not yet
    /// read.
    /// </summary>
    private long CurrentViewCanReadBytes => Math.Min(myCurrentViewEndOffset - myCurrentViewReadOffset, myCachedVirtualWriteOffset - myCachedVirtualReadOffset);

    private IntPtr CurrentViewReadPtr => IntPtr.Add(myCurrentView.MappedPointer, myCurrentViewReadOffset);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void CheckDataReady(int bytesCount)
    {
      // The header is reread only when the cached write offset cannot cover the request. If it
      // still falls short, the storage is treated as broken rather than waited on.
      if (bytesCount > myCachedVirtualWriteOffset - myCachedVirtualReadOffset)
      {
        myCachedVirtualWriteOffset = SharedVirtualWriteOffset;
        if (bytesCount > myCachedVirtualWriteOffset - myCachedVirtualReadOffset)
          throw new ApplicationException("Storage is inconsistent");
      }
    }

    /// <summary>
    /// With a block size of 4096 and a virtual offset of 8192, blockOffset is 0, so the chain moves
    /// to the next block (say 5). The view is then mapped at 20480. A nonzero blockOffset means an
    /// earlier view ended inside the block, so the same block is remapped from that point.
    /// </summary>
    private void MoveView(long virtualReadOffset)
    {
      var blockOffset = (int) (virtualReadOffset % myBlockSize);
      if (blockOffset == 0) myReadBlock = myIndexSection[myReadBlock];

      var toSkip = (long) myReadBlock * myBlockSize + blockOffset;
      var blockViewSize = myBlockSize - blockOffset;
      myCurrentView = mySectionData.MapView(myCurrentViewLifetime.Next(), toSkip, myBlockSize);
      // The mapped view may start before the requested position, so the read offset is taken
      // relative to the view's actual start.
      myCurrentViewReadOffset = (int) (toSkip - myCurrentView.Position);
      // The end is capped at the block end so a read never runs past the block into bytes that do
      // not follow in the chain.
      myCurrentViewEndOffset = Math.Min((int) myCurrentView.Size, myCurrentViewReadOffset + blockViewSize);
    }

    private void MoveVirtualReadOffset(int readBytesCount)
    {
      myCurrentViewReadOffset += readBytesCount;
      myCachedVirtualReadOffset += readBytesCount;
      // The shared read offset is published only when a view is used up, not after every read.
      if (myCurrentViewReadOffset == myCurrentViewEndOffset)
      {
        MoveView(myCachedVirtualReadOffset);
        myChunkedRingBufferSectionHeader.SetVirtualReadOffset(myCachedVirtualReadOffset);
      }
    }
    #endregion
  }
}
