// Stands in for the coverage engine's range between two offsets of a document.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public readonly record struct DocumentOffsetRange(DocumentOffset StartOffset, DocumentOffset EndOffset);
