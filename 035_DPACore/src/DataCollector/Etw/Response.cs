namespace DPA.Core.DataCollector.Etw;

/// <summary>
/// A packet of the ETW collector: its answer code and body.
/// </summary>
public sealed record Response(int Answer, byte[] Body)
{
    public static readonly Response Done = new(1, System.Array.Empty<byte>());
}
