// Stands in for the IDE's solution explorer node of an analyzer reference, named after the analyzer assembly.

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;

public sealed record RoslynAnalyzerReference(string Name);
