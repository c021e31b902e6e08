/*
 * Declares the packed payload of a heap reallocation event, holding the new and old block
 * addresses and the new size.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.HeapTraceProvider.V16
{
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct HeapReAllocId3V2 {
    public ulong NewAllocAddress;

    public ulong OldAllocAddress;

    public ulong NewAllocSize;
  }
}
