using Mono.Debugging.Soft.Packets.Commands;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>
  /// One event sent by the runtime, wrapped as the protocol sends events: a composite command of the
  /// event command set with the suspend policy, the count (1), the kind, the request id and the data.
  /// </summary>
  public readonly struct EventPacket
  {
    private const byte CompositeCommand = 100;

    public EventPacket(uint id, byte suspendPolicy, byte eventKind, int requestId, byte[] data)
    {
      Id = id;
      SuspendPolicy = suspendPolicy;
      EventKind = eventKind;
      RequestId = requestId;
      Data = data;
    }

    public uint Id { get; }
    public byte SuspendPolicy { get; }
    public byte EventKind { get; }
    public int RequestId { get; }
    public byte[] Data { get; }

    public byte[] ToBytes()
    {
      using var stream = new System.IO.MemoryStream();
      using var writer = new SoftPacketWriter(stream);
      writer.WriteByte(SuspendPolicy);
      writer.WriteInt32(1);
      writer.WriteByte(EventKind);
      writer.WriteInt32(RequestId);
      writer.WriteBytes(Data, 0, Data.Length);
      return new CommandPacket(Id, CommandSet.Event, CompositeCommand, new PackedPayload(stream.ToArray())).ToBytes();
    }
  }
}
