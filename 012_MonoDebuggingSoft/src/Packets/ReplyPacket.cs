namespace Mono.Debugging.Soft.Packets
{
  /// <summary>A reply packet: the id of the command it answers, an error code (0 is success) and the data.</summary>
  public struct ReplyPacket
  {
    public ReplyPacket(uint id, ushort errorCode, PackedPayload data)
    {
      Id = id;
      ErrorCode = errorCode;
      Data = data;
    }

    public uint Id { get; set; }
    public ushort ErrorCode { get; set; }
    public PackedPayload Data { get; set; }
  }
}
