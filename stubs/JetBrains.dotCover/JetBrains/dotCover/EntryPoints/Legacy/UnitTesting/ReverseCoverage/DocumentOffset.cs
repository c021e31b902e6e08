// Stands in for the coverage engine's offset in a document.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public readonly record struct DocumentOffset(int Offset);
