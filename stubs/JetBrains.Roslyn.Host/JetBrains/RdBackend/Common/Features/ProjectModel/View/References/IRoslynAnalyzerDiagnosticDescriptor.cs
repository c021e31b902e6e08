// Stands in for the IDE's node of an analyzer diagnostic under an analyzer reference in the solution explorer.
using JetBrains.Rider.Model;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References;

public interface IRoslynAnalyzerDiagnosticDescriptor
{
  RdRoslynAnalyzerDiagnosticDescriptor Present(RdProjectModelItemLocation location);
}
