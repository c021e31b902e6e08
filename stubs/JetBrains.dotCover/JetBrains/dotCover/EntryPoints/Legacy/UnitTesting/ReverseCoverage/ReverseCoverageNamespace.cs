// Stands in for the coverage engine's reverse coverage namespace, which the plug-in imports without taking a type from it.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public static class ReverseCoverageNamespace
{
}
