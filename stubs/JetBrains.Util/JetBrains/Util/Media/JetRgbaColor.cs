// Stands in for the platform's colour with an alpha channel.
namespace JetBrains.Util.Media;

public readonly record struct JetRgbaColor(byte R, byte G, byte B, byte A);
