// Stands in for the coverage engine's description of a covered code element: its kind (type, method...) and name.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public sealed record CoveredEntityInfo(string Kind, string Name);
