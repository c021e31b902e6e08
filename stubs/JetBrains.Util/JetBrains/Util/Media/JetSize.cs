// Stands in for the platform's size in logical pixels.
namespace JetBrains.Util.Media;

public readonly record struct JetSize(double Width, double Height);
