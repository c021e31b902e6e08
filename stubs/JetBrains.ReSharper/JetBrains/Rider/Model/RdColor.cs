// Stands in for the IDE's protocol colour: alpha, red, green and blue.

namespace JetBrains.Rider.Model;

public sealed record RdColor(int A, int R, int G, int B);
