using System;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>
  /// The data part of a soft-debugger packet, kept as bytes and shown as base64 where it crosses
  /// into JavaScript.
  /// </summary>
  public readonly struct PackedPayload
  {
    public static readonly PackedPayload Empty = new PackedPayload(Array.Empty<byte>());

    private readonly byte[] myBytes;

    public PackedPayload(byte[] bytes) => myBytes = bytes ?? Array.Empty<byte>();

    public PackedPayload(string base64) : this(Convert.FromBase64String(base64 ?? string.Empty))
    {
    }

    public byte[] Bytes => myBytes ?? Array.Empty<byte>();

    public string Base64 => Convert.ToBase64String(Bytes);
  }
}
