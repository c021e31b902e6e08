// Stands in for the coverage engine's place of a covered element in a document: the file and the range.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public sealed record DocumentInfo(string Filename, DocumentOffsetRange Range);
