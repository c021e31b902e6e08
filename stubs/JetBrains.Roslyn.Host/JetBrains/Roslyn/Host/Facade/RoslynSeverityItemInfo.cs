// Stands in for the worker library's item of the severity settings: a diagnostic or refactoring, the analyzer assembly it comes from and the projects that use it.
using System.Collections.Generic;

namespace JetBrains.Roslyn.Host.Facade;

public sealed record RoslynSeverityItemInfo<T>(T Item, string AnalyzerReference, IReadOnlyList<string> ProjectNames);
