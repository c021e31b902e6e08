// Stand-in for the host metadata reader's decoded IL method body: header, instructions and exception clauses.
using System.Collections.Generic;
using System.IO;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.IL.Visitor;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace JetBrains.Metadata.IL
{
  /// <summary>
  /// Reads a method body at the reader's position: the header, the code bytes, then, for a fat
  /// header with more sections, each exception section padded to a 4-byte step from the body's
  /// start, keeping only each clause's try and handler ranges.
  /// </summary>
  public sealed class ILMethodBody
  {
    private ILMethodBody(IMetadataAccess metadataAccess, ILMethodBodyHeader header, byte[] code, IMethodBodyExceptionHandler[] exceptionHandlers)
    {
      MetadataAccess = metadataAccess;
      Header = header;
      Code = code;
      Instructions = ILDecoder.Decode(code);
      ExceptionHandlers = exceptionHandlers;
    }

    public IMetadataAccess MetadataAccess { get; }
    public ILMethodBodyHeader Header { get; }
    public byte[] Code { get; }
    public Instruction[] Instructions { get; }
    public IMethodBodyExceptionHandler[] ExceptionHandlers { get; }

    /// <summary>The body at the reader's position (header, code, then the exception sections that follow it 4-byte aligned).</summary>
    public static ILMethodBody DecodeMethodBody(IMetadataAccess metadataAccess, IBinaryReader reader)
    {
      var start = reader.Position;
      var header = ILMethodBodyHeader.TryRead(reader) ?? throw new InvalidDataException("No IL method header");
      var code = reader.ReadBytes(header.CodeSize);
      var handlers = new List<IMethodBodyExceptionHandler>();
      var more = (header.Flags & ILMethodFlags.MoreSects) != 0 && header.CodeMask == ILMethodFlags.FatFormat;
      while (more)
      {
        reader.Position = start + (reader.Position - start + 3) / 4 * 4;
        var kind = reader.ReadByte();
        var fat = (kind & 0x40) != 0;
        var dataSize = fat ? reader.ReadByte() | reader.ReadByte() << 8 | reader.ReadByte() << 16 : reader.ReadByte();
        if (!fat) reader.ReadUInt16();
        var clauseSize = fat ? 24 : 12;
        for (var i = 0; i < (dataSize - 4) / clauseSize; i++)
        {
          if (fat)
          {
            reader.ReadUInt32();
            handlers.Add(new ExceptionHandler((int) reader.ReadUInt32(), (int) reader.ReadUInt32(), (int) reader.ReadUInt32(), (int) reader.ReadUInt32()));
          }
          else
          {
            reader.ReadUInt16();
            handlers.Add(new ExceptionHandler(reader.ReadUInt16(), reader.ReadByte(), reader.ReadUInt16(), reader.ReadByte()));
          }
          reader.ReadUInt32();
        }
        more = (kind & 0x80) != 0;
      }
      return new ILMethodBody(metadataAccess, header, code, handlers.ToArray());
    }

    private sealed record ExceptionHandler(int TryOffset, int TryLength, int HandlerOffset, int HandlerLength) : IMethodBodyExceptionHandler;
  }
}
