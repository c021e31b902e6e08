/*
 * Pairs a module's raw metadata bytes with a flag saying whether they form a complete assembly
 * image.
 */
namespace Mono.Debugging.Tools;

public class MetadataHolder(byte[] bytes, bool isFullAssembly)
{
    public byte[] Bytes { get; } = bytes;
    public bool IsFullAssembly { get; } = isFullAssembly;
}
