/*
 * Sets up a small fixed header inside a memory-mapped section, shared by the side that creates it
 * and the side that loads it. The first raw byte holds the distance to an 8-aligned HeaderData, so
 * a loader finds the same struct without recomputing alignment. The offsets are accessed through
 * Volatile and Interlocked, as other threads may touch them.
 */
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Lifetimes;
using System;
using System.Threading;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

public unsafe class ChunkedRingBufferSectionHeader
{
  public ChunkedRingBufferSectionHeader(Lifetime lifetime, IMemoryMappedSection mmsSection, Int32 blockSize)
  {
    var mmsHeader = mmsSection.CreateHeader(lifetime, sizeof(HeaderData) + HeaderData.Alignment);
    Int64 rem = mmsHeader.DataPtr.ToInt64() % HeaderData.Alignment;
    // The offset is always 1 to 8 and never 0, so the stored byte never overlaps HeaderData. For
    // example, remainder 3 gives offset 5, and remainder 0 gives 8, which the extra Alignment
    // bytes requested above make room for.
    Byte headerOffset = (Byte)(HeaderData.Alignment - rem);
    *(Byte*)mmsHeader.DataPtr.ToPointer() = headerOffset;
    IntPtr headerDataPtr = new(mmsHeader.DataPtr.ToInt64() + headerOffset);
    myHeaderDataPtr = (HeaderData*)headerDataPtr.ToPointer();
    myHeaderDataPtr->BlockSize = blockSize;
  }

  public ChunkedRingBufferSectionHeader(Lifetime lifetime, IReadonlyMemoryMappedSection mmsSection)
  {
    IReadonlyMemoryMappedHeader mmsHeader = mmsSection.LoadHeader(lifetime);
    if (mmsHeader == null)
      throw new ApplicationException("Inconsistent streaming storage");

    // Uses the offset byte stored by the creating constructor.
    Byte headerOffset = *(Byte*)mmsHeader.DataPtr.ToPointer();
    IntPtr headerDataPtr = new(mmsHeader.DataPtr.ToInt64() + headerOffset);
    myHeaderDataPtr = (HeaderData*)headerDataPtr.ToPointer();
  }
  public void SetVirtualReadOffset(Int64 offset)
  {
    Volatile.Write(ref myHeaderDataPtr->VirtualReadOffset, offset);
  }

  public void IncrementVirtualWriteOffset()
  {
    Interlocked.Increment(ref myHeaderDataPtr->VirtualWriteOffset);
  }

  public Int64 VirtualReadOffset => Volatile.Read(ref myHeaderDataPtr->VirtualReadOffset);

  public Int64 VirtualWriteOffset => Volatile.Read(ref myHeaderDataPtr->VirtualWriteOffset);

  public Int32 BlockSize => Volatile.Read(ref myHeaderDataPtr->BlockSize);

#pragma warning disable 169, 649
  internal struct HeaderData
  {
    public const Byte Alignment = 8;
    public Int64 VirtualReadOffset;
    public Int64 VirtualWriteOffset;
    public Int64 WritesMissCount;
    public Int64 ElementsMissCount;
    public Int32 BlockSize;
  }
#pragma warning restore 169, 649

  readonly unsafe HeaderData* myHeaderDataPtr;
}
