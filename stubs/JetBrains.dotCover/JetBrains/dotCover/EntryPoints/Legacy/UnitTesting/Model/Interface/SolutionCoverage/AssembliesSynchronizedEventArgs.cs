// Stands in for the coverage engine's news that rebuilt assemblies were loaded into the snapshot.
using System.Collections.Generic;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public sealed record AssembliesSynchronizedEventArgs(bool Synchronized, IReadOnlyCollection<string>? Assemblies);
