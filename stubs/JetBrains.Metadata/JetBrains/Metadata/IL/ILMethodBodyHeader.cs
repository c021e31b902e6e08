// Stand-in for the host metadata reader's IL method body header (ECMA-335 II.25.4.2-3): tiny or fat.
using JetBrains.Metadata.Utils;

namespace JetBrains.Metadata.IL
{
  public readonly struct ILMethodBodyHeader
  {
    public ILMethodBodyHeader(ILMethodFlags flags, int codeSize, int maxStack, uint localVarSigToken)
    {
      Flags = flags;
      CodeSize = codeSize;
      MaxStack = maxStack;
      LocalVarSigToken = localVarSigToken;
    }

    public ILMethodFlags Flags { get; }

    /// <summary>The format bits: tiny or fat.</summary>
    public ILMethodFlags CodeMask => (ILMethodFlags) ((ushort) Flags & 0x3);

    public int CodeSize { get; }
    public int MaxStack { get; }
    public uint LocalVarSigToken { get; }

    /// <summary>The header at the reader's position, the reader left after it; null when the bytes there are no header.</summary>
    public static ILMethodBodyHeader? TryRead(IBinaryReader reader)
    {
      var first = reader.ReadByte();
      switch (first & 0x3)
      {
        case (int) ILMethodFlags.TinyFormat:
          return new ILMethodBodyHeader(ILMethodFlags.TinyFormat, first >> 2, 8, 0);
        case (int) ILMethodFlags.FatFormat:
          var flagsAndSize = (ushort) (first | reader.ReadByte() << 8);
          // A fat header is three 4-byte words long.
          if (flagsAndSize >> 12 != 3)
            return null;
          var maxStack = reader.ReadUInt16();
          var codeSize = reader.ReadUInt32();
          var localVarSigToken = reader.ReadUInt32();
          return codeSize > int.MaxValue ? null : new ILMethodBodyHeader((ILMethodFlags) (flagsAndSize & 0x0FFF), (int) codeSize, maxStack, localVarSigToken);
        default:
          return null;
      }
    }

    public override string ToString() => $"{CodeMask}, CodeSize: {CodeSize}, MaxStack: {MaxStack}, LocalVarSig: 0x{LocalVarSigToken:X8}";
  }
}
