/*
 * Reads a section of a chunked ring-buffer stream sequentially. It offers typed reads of
 * primitives, UTF-8 strings, GUIDs and arrays of unmanaged elements, and a section is either an
 * index or a data section.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection
{
    /// <summary>
    /// Values start at 1, so a zero value matches neither section type.
    /// </summary>
    public enum ChunkedRingBufferSectionType
    {
        Index = 1, 
        Data = 2
    }
    
    public interface IStreamSection
    {
        bool HasDataToRead { get; }
        bool ReadBoolean();
        byte ReadByte();
        byte[] ReadBytes(int count);
        void Read(byte[] buffer, int offset, int count);
        string ReadUtf8String();
        /// <summary>
        /// Takes its byte and char caches by ref, so the same pair can be carried across repeated
        /// string reads.
        /// </summary>
        string ReadUtf8String(ref byte[] bytesCache, ref char[] charsCache);
        short ReadInt16();
        ushort ReadUInt16();
        int ReadInt32();
        uint ReadUInt32();
        long ReadInt64();
        ulong ReadUInt64();
        Guid ReadGuid();
        float ReadFloat();
        double ReadDouble();
        void ReadArray<T>(T[] buffer, int offset, int count) where T : unmanaged;
    }
}
